/*
 * Shows a crystal switch's charged state by setting an Animator bool, when an Animator is set, and
 * turning every object in ObjectsToToggle on or off along with it.
 */
using UnityEngine;

public class CrystalSwitchVisual : MonoBehaviour, IPausable
{
    public Animator Animator;
    public string ActivatedParam = "charged";

    public GameObject[] ObjectsToToggle;

    public void Activate()
    {
        setActivatedHelper(true);
    }

    public void Deactivate()
    {
        setActivatedHelper(false);
    }

    void setActivatedHelper(bool activated)
    {
        if (Animator != null)
            Animator.SetBool(ActivatedParam, activated);

        for (int i = 0; i < ObjectsToToggle.Length; ++i)
            ObjectsToToggle[i].SetActive(activated);
    }
}
