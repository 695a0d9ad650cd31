/*
 * Flips an object toward a fixed point in the same way as the NPC-facing variant, but uses its own
 * FaceStyle enum.
 */
using UnityEngine;

public class CutsceneFaceObjToPoint : CutsceneBehavior
{
    public GameObject ObjectToFlip;
    public Transform LookAtPoint;

    public enum FaceStyle
    {
        ScaleX, FlipSprite
    }
    public FaceStyle Style;

    public bool Invert;


    public override void RunStep()
    {
        bool isRight = ObjectToFlip.transform.position.x > LookAtPoint.position.x;

        if (Invert)
            isRight = !isRight;


        switch (Style)
        {
            case FaceStyle.ScaleX:
                ObjectToFlip.transform.SetScaleX((isRight ? -1 : 1) * Mathf.Abs(ObjectToFlip.transform.localScale.x));
                break;

            case FaceStyle.FlipSprite:
                // FlipSprite affects only the first SpriteRenderer found in the object or its
                // children.
                ObjectToFlip.GetComponentInChildren<SpriteRenderer>().flipX = isRight;
                break;
        }
    }
}
