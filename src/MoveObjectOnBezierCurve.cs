/*
 * Flies a source object (this object when none is assigned) to a destination over one second with
 * a HOTween path tween. Init stores the destination and mode, then calls play. play builds a
 * two-point path whose first point is a computed control point when a BezierCurve component is
 * present. Outside base-builder mode the object also shrinks to 0.35 scale during the flight. Each
 * tween update forces the main canvas into camera space while a base-builder UI handler exists.
 * When the tween completes, the object destroys itself 0.1 s later.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class MoveObjectOnBezierCurve : MonoBehaviour
{
    public GameObject sourceObject;
    public GameObject destObject;
    bool isBaseBuilder;

    Vector3 objStartPos;
    Vector3 objEndPos;

    private Canvas mainCanvas;

    public void Init(GameObject destination, bool isBase = true)
    {
        destObject = destination;
        isBaseBuilder = isBase;
        play();

        // The canvas cached here is what onAnimationUpdate changes during the flight.
        mainCanvas = MainCanvas.MainCanvasInstance.GetComponent<Canvas>();
    }

    void play()
    {
        if (sourceObject == null)
        {
            sourceObject = gameObject;
        }

        objStartPos = sourceObject.transform.position;
        objEndPos = destObject.transform.position;
        Vector3[] pathPoints = new Vector3[2];

        BezierCurve bezierCurve = this.GetComponent<BezierCurve>();
        if (bezierCurve != null)
        {
            sourceObject.SetActive(true);
            bezierCurve.checkAndCreatemotionforCurve(destObject.transform.position);

            Vector3 p1 = Vector2.zero;
            // These are differences of magnitudes, not of positions. A start x of -30 and an end x
            // of 10 give 20, not 40.
            float endXAbs = Mathf.Abs(Mathf.Abs(objEndPos.x) - Mathf.Abs(objStartPos.x));
            float yRange = Mathf.Abs(Mathf.Abs(objEndPos.y) - Mathf.Abs(objStartPos.y));
            // The horizontal offset never drops below 20, so the control point always sits at
            // least 20 units beyond the destination.
            if (endXAbs < 20)
            {
                endXAbs = 20;
            }

            // The control point is placed on the far side of the destination from the start. Start
            // (0,0) and end (50,100) give endXAbs 50 and p1.x 100. yRange is 100, so p1.y is 50,
            // and the path runs (100,50) to (50,100).
            if (objStartPos.x > objEndPos.x)
            {
                p1.x = objEndPos.x - endXAbs;
            }
            else
            {
                p1.x = objEndPos.x + endXAbs;
            }

            if (objStartPos.y > objEndPos.y)
            {
                p1.y = objStartPos.y - yRange / 2;
            }
            else
            {
                p1.y = objStartPos.y + yRange / 2;
            }
            p1.z = objStartPos.z;
            pathPoints[0] = p1;
        }
        // Without a BezierCurve component pathPoints[0] stays at the origin, so the path runs
        // through (0,0,0).
        pathPoints[1] = destObject.transform.position;
        pathPoints[1].z = destObject.transform.position.z;

        Vector3 heading = pathPoints[1] - sourceObject.transform.position;
        float newAngle = Mathf.Atan2(heading.y, heading.x) * Mathf.Rad2Deg;

        float time_perCurve1 = 1f;

        TweenParms parms_curve1 = new TweenParms()
            .Prop("position", new PlugVector3Path(pathPoints, PathType.Curve))
            .Ease(EaseType.Linear)
            .AutoKill(true)
            .OnComplete(destroyAfterAnimation)
            .OnUpdate(onAnimationUpdate);

        // AutoKill removes the tween once it finishes; OnComplete then schedules this object's
        // destruction.
        HOTween.To(sourceObject.transform, time_perCurve1, parms_curve1);

        if (!isBaseBuilder)
        {
            // The shrink waits 0.35 s and lasts 0.65 s, so it ends together with the 1 s flight.
            iTween.ScaleTo(gameObject, iTween.Hash("x", 0.35f, "y", 0.35f, "time", time_perCurve1 - 0.35f, "delay", 0.35f));
        }
    }

    private void destroyAfterAnimation()
    {
        Destroy(gameObject, 0.1f);
    }

    void onAnimationUpdate()
    {
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null)
        {
            mainCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        }
    }
}
