using UnityEngine;

/// <summary>
/// A switch object (a lever, a lava valve) that, once activated, turns its target listeners on and
/// records that under GlobalSwitchName, so it is on again when the room is loaded again.
/// </summary>
public class Switch : MonoBehaviour
{
    public SwitchListener[] Targets;
    public string GlobalSwitchName;
    public Animator Animator;
    public string OnAnimParam = "on";

    private bool _on;

    private void Start()
    {
        if (!GlobalSwitchName.IsEmpty() && GlobalStats.GetSwitchState(GlobalSwitchName))
            Activate(false);
    }

    public void Activate(bool animate = true)
    {
        if (_on)
            return;

        _on = true;
        if (Animator != null)
            Animator.SetBool(OnAnimParam, true);
        for (int i = 0; i < Targets.Length; i++)
            Targets[i].ToggleIfNecessary(true, animate);
        if (!GlobalSwitchName.IsEmpty() && !GlobalStats.GetSwitchState(GlobalSwitchName))
            GlobalStats.SetSwitchState(GlobalSwitchName, true, gameObject);
    }
}
