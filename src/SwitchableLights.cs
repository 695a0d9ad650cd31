/*
 * Switches a light by playing a named Animator state and showing or hiding one or two linked
 * objects.
 */
using UnityEngine;

public class SwitchableLights : MonoBehaviour, Switchable
{
    public GameObject sublight1;
    public GameObject sublight2;
    public string SwitchOffAnim;
    public string SwitchOnAnim;

    Animator anim;

    void Awake() {
        // Activate and Deactivate rely on this cached Animator being on the same object.
        anim = GetComponent<Animator>();
    }

    public void Deactivate(bool animate)
    {
        anim.Play(SwitchOffAnim);
        sublight1.SetActive(false);
        // The second sublight is optional, while the first is always toggled.
        if (!(sublight2 == null))
            sublight2.SetActive(false); 
    }

    public void Activate(bool animate)
    {
        anim.Play(SwitchOnAnim);
        sublight1.SetActive(true);
        if(!(sublight2 == null))
            sublight2.SetActive(true); 
    }

    public void Unlock()
    {

    }
}
