/*
 * Holds billing state only: an InappController set in the inspector, a string map for localised
 * currency and a flag for billing support.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prime31 {
    public class InappHandlerAndroid : MonoBehaviour {
        [SerializeField]
        InappController inAppController;

        Dictionary<string, string> localisedCurrency;

        bool isBillingSupported;
    }
}
