/*
 * Turns an NPC toward a point by flipping it according to whether it stands right of the point,
 * with Invert reversing the choice; nothing happens if the NPC is not found.
 */
using UnityEngine;

public class CutsceneFaceNpcToObject : CutsceneBehavior
{
    public NPC_type NpcToFlip;
    public Transform LookAtPoint;

    public CutsceneFaceObjToNPC.FaceStyle Style;

    public bool Invert;



    public override void RunStep()
    {
        GameObject npcObj = PlayerReference.GetNPC(NpcToFlip);

        if (npcObj != null)
        {
            bool isRight = npcObj.transform.position.x > LookAtPoint.position.x;

            if (Invert)
                isRight = !isRight;



            // The barbar type is steered through the player script instead: X movement stops, and
            // direction is set to -1 when right of the point and to 1 otherwise.
            if (NpcToFlip == NPC_type.barbar) //Special barbar case
            {
                PlayerReference.PlayerScript.HaltXMovement();
                PlayerReference.PlayerScript.direction = isRight ? -1 : 1;
            }
            else
            {
                switch (Style)
                {
                    case CutsceneFaceObjToNPC.FaceStyle.ScaleX:
                        // Keeps the scale's magnitude and sets only its sign, so 2 becomes -2 when
                        // isRight is true.
                        npcObj.transform.SetScaleX((isRight ? -1 : 1) * Mathf.Abs(npcObj.transform.localScale.x));
                        break;

                    case CutsceneFaceObjToNPC.FaceStyle.FlipSprite:
                        npcObj.GetComponentInChildren<SpriteRenderer>().flipX = isRight;
                        break;
                }
            }
        }
    }
}
