/*
 * Serializable offer definition: type, code, description, name, a Cost reward, a from/to date pair
 * stored as strings, two image URLs and a visibility count.
 */
using UnityEngine;
using System;

[System.Serializable]
public class OfferModal
{
    public string offerType;
    public string offerCode;
    public string offerDescription;
    public string offerName;
    public Cost reward;
    public string fromDate;
    public string toDate;
    public string hdImageUrl;
    public string ldImageUrl;
    public int visibilityCount;
}
