/*
 * Sends an event asking for the zone title to be shown with ZoneName.
 */
using UnityEngine;

public class CutsceneShowZoneTitle : CutsceneBehavior
{
    public string ZoneName;

    public override void RunStep()
    {
        GlobalEvents.SendEvent(new ScrollTitle.ShowZoneTitleEvent(ZoneName));
    }
}
