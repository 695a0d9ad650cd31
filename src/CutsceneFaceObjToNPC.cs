/*
 * Flips an object toward an NPC, either by the sign of its X scale or by the sprite's flipX, and
 * defines the FaceStyle choice that the NPC-facing step also uses.
 */
using UnityEngine;

public class CutsceneFaceObjToNPC : CutsceneBehavior
{
    public GameObject ObjectToFlip;
    public NPC_type LookAtNPC;

    public enum FaceStyle
    {
        ScaleX, FlipSprite
    }
    public FaceStyle Style;

    public bool Invert;


    public override void RunStep()
    {
        GameObject npcObj = PlayerReference.GetNPC(LookAtNPC);

        if (npcObj != null)
        {
            // Equal X positions count as not right, which gives a positive scale or an unflipped
            // sprite.
            bool isRight = ObjectToFlip.transform.position.x > npcObj.transform.position.x;

            if (Invert)
                isRight = !isRight;


            switch (Style)
            {
                case FaceStyle.ScaleX:
                    ObjectToFlip.transform.SetScaleX((isRight ? -1 : 1) * Mathf.Abs(ObjectToFlip.transform.localScale.x));
                    break;

                case FaceStyle.FlipSprite:
                    ObjectToFlip.GetComponentInChildren<SpriteRenderer>().flipX = isRight;
                    break;
            }
        }
    }
}
