/*
 * Moves the attached GameObject along a two-leg path from its current local position to a target,
 * bending through a computed intermediate point. checkAndCreatemotionforCurve must run first: it
 * records the start and target and derives the bending point as their x/y midpoint, pushed along
 * whichever axis spans farther. The coroutine then tweens through the bending point to the target
 * with HOTween and destroys the object. getNextPoint and checkFordestinationReached offer a
 * step-based alternative; they share the isreachedTillBendingPoint phase flag, which switches them
 * from the first leg to the second.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
public class BezierCurve : MonoBehaviour {

    private Vector3 sourcePoint;
    private Vector3 destinationPosition;
    private Vector3 bendingPoint;
    /// <summary>
    /// Phase flag: false while heading for bendingPoint. checkFordestinationReached sets it true
    /// once the object is within tolerance of that point and nothing resets it, so getNextPoint
    /// aims at destinationPosition from then on.
    /// </summary>
    bool isreachedTillBendingPoint;
    /// <summary>
    /// Offsets that getOffset adds to the bending point: 1.5 for spans over 5, and this value minus
    /// 0.5 (1.0) for spans over 3 up to 5.
    /// </summary>
    float fixedOffsetForLongDistance = 1.5f;
    /// <summary>
    /// Offset for spans from 1 up to 3; spans under 1 get no offset.
    /// </summary>
    float fixedOffsetDistanceForShortDistance = 1f;
    /// <summary>
    /// Per-axis tolerance, checked on x and y only; z is ignored when deciding that a point has
    /// been reached.
    /// </summary>
    float valueForDistanceReachedChecking = 0.1f;
    /// <summary>
    /// Working position that each getNextPoint call overwrites; Start seeds it with the starting
    /// local position.
    /// </summary>
    Vector3 nextPosition = Vector3.zero;
    /// <summary>
    /// Sign patterns of the start (1) and target (2) coordinates. The first four describe x and are
    /// passed as caseXTomodify; the last four describe y.
    /// </summary>
    private enum positionCheck{
        x1Andx2Positive,
        x1Andx2Negative,
        x1PositiveAndx2negative,
        x1NegativeAndx2positive,
        y1Andy2Positive,
        y1Andy2Negative,
        y1PositiveAndy2Negative,
        y1NegativeAndy2positive,

    }
   
    void Start()
    {
        
        nextPosition = transform.localPosition;
    }


    /// <summary>
    /// Returns a point within 0.01 of the current leg's target by repeatedly replacing the position
    /// with its x/y midpoint toward that target. Each pass halves the remaining x/y gap, so a gap
    /// of 1 closes in 7 passes (0.0078). z is copied from the target on the first pass, so after
    /// that only x and y keep the distance up.
    /// </summary>
    Vector3 getNextPoint(Vector3 node)
    {
        nextPosition = node;
        float distance = 0;
        if (isreachedTillBendingPoint)
            distance = (nextPosition - destinationPosition).magnitude;
        else
            distance = (nextPosition - bendingPoint).magnitude;

        while (distance >= 0.01f) {
            if (isreachedTillBendingPoint)
            {
                nextPosition = getMiddleNode(nextPosition, destinationPosition);
                distance = (nextPosition - destinationPosition).magnitude;
            }
            else
            {
                nextPosition = getMiddleNode(nextPosition, bendingPoint);
                distance = (nextPosition - bendingPoint).magnitude;
            }

        }
        return nextPosition;
        
    }
    /// <summary>
    /// Coroutine. Each tween lasts twice delay, but the second starts after only delay, overlapping
    /// the tail of the first. After starting the second it waits another 2 × delay, the second
    /// tween's full length, before destroying the object.
    /// </summary>
    IEnumerator movetoAndfroFromSourceTodestination(float delay)
    {
        animateInCurve(bendingPoint, delay);
        yield return new WaitForSeconds(delay);
        animateInCurve(destinationPosition, delay);
        yield return new WaitForSeconds(delay/0.5f);
        Destroy(gameObject);
    }
    /// <summary>
    /// Starts a HOTween on localPosition lasting delay / 0.5, i.e. twice delay (a delay of 1 gives
    /// 2 seconds), with the overshooting ease-in-out-back curve. AutoKill removes the tween once it
    /// finishes.
    /// </summary>
    void animateInCurve(Vector3 destination,float delay)
    {
        TweenParms tween = new TweenParms().Prop("localPosition", destination).AutoKill(true).Ease(EaseType.EaseInOutBack);
        HOTween.To(transform, delay / 0.5f, tween);

    }

    /// <summary>
    /// Returns true while movement should continue. Reaching the bending point within 0.1 on x and
    /// y flips the phase flag. Only after that can a point near the destination count; in that case
    /// the object is destroyed and false is returned. Both checks run in one call, so a point near
    /// both ends the path at once.
    /// </summary>
    bool checkFordestinationReached(Vector3 currentNode)
    {
        
        if(Mathf.Abs(currentNode.x - bendingPoint.x) <= valueForDistanceReachedChecking && Mathf.Abs(currentNode.y - bendingPoint.y) <= valueForDistanceReachedChecking)
        {
            isreachedTillBendingPoint = true;
        }
        if (isreachedTillBendingPoint && Mathf.Abs(currentNode.x - destinationPosition.x) <= valueForDistanceReachedChecking && Mathf.Abs(currentNode.y - destinationPosition.y) <= valueForDistanceReachedChecking)
        {
            Destroy(gameObject);
            return false;

        }
        return true;
    }
    /// <summary>
    /// Must be called before getBendingPoint or either movement path is used, since it fills
    /// sourcePoint and destinationPosition. The start is taken from the current localPosition.
    /// </summary>
    public  void checkAndCreatemotionforCurve(Vector3 destinationnode)
    {
        sourcePoint = transform.localPosition;
        destinationPosition = destinationnode;
        bendingPoint = getBendingPoint();
        
    }
    /// <summary>
    /// Starts from the x/y midpoint (with z from the destination) and adjusts it by the sign
    /// pattern of both points. If any of the four x or y coordinates is exactly 0, no branch
    /// matches and the plain midpoint is returned.
    /// </summary>
    public Vector3 getBendingPoint()
    {
        Vector3 modifyingNode = Vector3.zero;
        modifyingNode = getMiddleNode(sourcePoint, destinationPosition);
        if (sourcePoint.x > 0 && destinationPosition.x > 0)
        {
            if (sourcePoint.y > 0 && destinationPosition.y > 0)
            {
                modifyingNode = getPositionOnbasisOfCase(positionCheck.x1Andx2Positive, positionCheck.y1Andy2Positive, modifyingNode);
            }
            else if (sourcePoint.y > 0 && destinationPosition.y < 0)
            {
                modifyingNode = getPositionOnbasisOfCase(positionCheck.x1Andx2Positive, positionCheck.y1PositiveAndy2Negative, modifyingNode);

            }
            else if (sourcePoint.y < 0 && destinationPosition.y > 0)
            {
                modifyingNode = getPositionOnbasisOfCase(positionCheck.x1Andx2Positive, positionCheck.y1NegativeAndy2positive, modifyingNode);
            }
            else if (sourcePoint.y < 0 && destinationPosition.y < 0)
            {
                modifyingNode = getPositionOnbasisOfCase(positionCheck.x1Andx2Positive, positionCheck.y1Andy2Negative, modifyingNode);

            }

        } 
        else if (sourcePoint.x > 0 && destinationPosition.x < 0)
        {

            if (sourcePoint.y > 0 && destinationPosition.y > 0)
            {
                modifyingNode = getPositionOnbasisOfCase(positionCheck.x1PositiveAndx2negative, positionCheck.y1Andy2Positive, modifyingNode);
            }
            else if (sourcePoint.y > 0 && destinationPosition.y < 0)
            {
                modifyingNode = getPositionOnbasisOfCase(positionCheck.x1PositiveAndx2negative, positionCheck.y1PositiveAndy2Negative, modifyingNode);

            }
            else if (sourcePoint.y < 0 && destinationPosition.y > 0)
            {
                modifyingNode = getPositionOnbasisOfCase(positionCheck.x1PositiveAndx2negative, positionCheck.y1NegativeAndy2positive, modifyingNode);
            }
            else if (sourcePoint.y < 0 && destinationPosition.y < 0)
            {
                modifyingNode = getPositionOnbasisOfCase(positionCheck.x1PositiveAndx2negative, positionCheck.y1Andy2Negative, modifyingNode);

            }

        }
        else if (sourcePoint.x < 0 && destinationPosition.x > 0)
        {
            if (sourcePoint.y > 0 && destinationPosition.y > 0)
            {
                modifyingNode = getPositionOnbasisOfCase(positionCheck.x1NegativeAndx2positive, positionCheck.y1Andy2Positive, modifyingNode);
            }
            else if (sourcePoint.y > 0 && destinationPosition.y < 0)
            {
                modifyingNode = getPositionOnbasisOfCase(positionCheck.x1NegativeAndx2positive, positionCheck.y1PositiveAndy2Negative, modifyingNode);

            }
            else if (sourcePoint.y < 0 && destinationPosition.y > 0)
            {
                modifyingNode = getPositionOnbasisOfCase(positionCheck.x1NegativeAndx2positive, positionCheck.y1NegativeAndy2positive, modifyingNode);
            }
            else if (sourcePoint.y < 0 && destinationPosition.y < 0)
            {
                modifyingNode = getPositionOnbasisOfCase(positionCheck.x1NegativeAndx2positive, positionCheck.y1Andy2Negative, modifyingNode);

            }

        }
        else if (sourcePoint.x < 0 && destinationPosition.x < 0)
        {
            if (sourcePoint.y > 0 && destinationPosition.y > 0)
            {
                modifyingNode = getPositionOnbasisOfCase(positionCheck.x1Andx2Negative, positionCheck.y1Andy2Positive, modifyingNode);
            }
            else if (sourcePoint.y > 0 && destinationPosition.y < 0)
            {
                modifyingNode = getPositionOnbasisOfCase(positionCheck.x1Andx2Negative, positionCheck.y1PositiveAndy2Negative, modifyingNode);

            }
            else if (sourcePoint.y < 0 && destinationPosition.y > 0)
            {
                modifyingNode = getPositionOnbasisOfCase(positionCheck.x1Andx2Negative, positionCheck.y1NegativeAndy2positive, modifyingNode);
            }
            else if (sourcePoint.y < 0 && destinationPosition.y < 0)
            {
                modifyingNode = getPositionOnbasisOfCase(positionCheck.x1Andx2Negative, positionCheck.y1Andy2Negative, modifyingNode);
            }

        }
        return modifyingNode;
    }

    /// <summary>
    /// Measures the span of the two points along each axis from absolute values. A same-sign pair
    /// subtracts them and an opposite-sign pair adds them, which in both cases equals the plain
    /// coordinate difference. Example: x values of -2 and 3 give 2 + 3 = 5.
    /// </summary>
    Vector3 getPositionOnbasisOfCase(positionCheck caseXTomodify,positionCheck caseYTomodify,Vector3 modifingPoint)
    {
        Vector3 returnValue = modifingPoint;
        float Xofsource, Xofdestination, distanceX;
        float Yofsource, Yofdestination, distanceY;
        float totalDistanceX = 0;
        float totalDistanceY = 0;
        Xofsource = Mathf.Abs(sourcePoint.x);
        Xofdestination = Mathf.Abs(destinationPosition.x);
        Yofsource = Mathf.Abs(sourcePoint.y);
        Yofdestination = Mathf.Abs(destinationPosition.y);
        
        
        switch (caseYTomodify)
        {
            case positionCheck.y1Andy2Positive :
            case positionCheck.y1Andy2Negative:
                totalDistanceY = Mathf.Abs(Yofsource - Yofdestination);
                switch (caseXTomodify)
                {
                    case positionCheck.x1Andx2Positive:
                    case positionCheck.x1Andx2Negative:
                        totalDistanceX = Mathf.Abs(Xofsource - Xofdestination);
                        break;
                    case positionCheck.x1PositiveAndx2negative:
                    case positionCheck.x1NegativeAndx2positive :
                        totalDistanceX = Mathf.Abs(Xofsource + Xofdestination);
                        break;
                  

                }
                break;

            case positionCheck.y1PositiveAndy2Negative :
            case positionCheck.y1NegativeAndy2positive:
			totalDistanceY = Mathf.Abs(Yofsource + Yofdestination);
                switch (caseXTomodify)
                {
                    case positionCheck.x1Andx2Positive:
                    case positionCheck.x1Andx2Negative:
                        totalDistanceX = Mathf.Abs(Xofsource - Xofdestination);
                        break;
                    case positionCheck.x1PositiveAndx2negative:
                    case positionCheck.x1NegativeAndx2positive:
                        totalDistanceX = Mathf.Abs(Xofsource + Xofdestination);
                        break;


                }
                break;
        }
        // The offset goes on the axis with the longer span, and ties go to y. Example: start
        // (1,1), target (7,2) gives midpoint (4,1.5) and spans 6 and 1, so x gets 1.5 and the
        // bending point is (5.5,1.5). The offset is always added, never subtracted.
        if (totalDistanceX > totalDistanceY )
        {
            returnValue.x += getOffset(totalDistanceX);

        }
        else
        {
			returnValue.y += getOffset(totalDistanceY);
        }

        
        return returnValue;
    }

    /// <summary>
    /// True when midPosition is within 0.1 of being equidistant from start and target, measured in
    /// full 3D including z.
    /// </summary>
    bool isBothdistanceIsequal(Vector3 midPosition)
    {
        float distancebetweenSoureAndMiddle, distanceBetweenDestinationAndMIddle;
        
        distancebetweenSoureAndMiddle = (sourcePoint - midPosition).magnitude;
        distanceBetweenDestinationAndMIddle = (midPosition - destinationPosition).magnitude;

        if (Mathf.Abs(distancebetweenSoureAndMiddle - distanceBetweenDestinationAndMIddle) > 0.1f)
            return false;

        return true;
    }

    /// <summary>
    /// Maps a span to an offset. Under 1 gives 0, over 5 gives 1.5, and with the current field
    /// values every span from 1 through 5 yields 1. Example: 4 returns 1.5 - 0.5 = 1.0.
    /// </summary>
    float getOffset(float distance)
    {
        Debug.Log("..........distance..........."+ distance);
        if (distance < 1)
            return 0;

        if (distance > 5)
        {
            return fixedOffsetForLongDistance;
        }
        else if (distance > 3)
        {
            return fixedOffsetForLongDistance - 0.5f;
        }
        return fixedOffsetDistanceForShortDistance;

    }

    /// <summary>
    /// Averages x and y but copies z from destinationNode instead of averaging it, so results sit
    /// at the target's depth.
    /// </summary>
    Vector3 getMiddleNode(Vector3 sourceNode ,Vector3 destinationNode)
    {
        Vector3 midNode = Vector3.zero;
        midNode.x = (sourceNode.x + destinationNode.x)/2f;
        midNode.y = (sourceNode.y + destinationNode.y) / 2f;
        midNode.z = destinationNode.z;
        return midNode;
    }
}
