/*
 * Drives a hinged mace through the joint motor. In swing mode it ramps speed toward ±motorSpeedMax
 * and reverses at the hinge limits; in either full-spin mode it ramps one way only. Activate and
 * Deactivate toggle ON, which FixedUpdate reads each step, and a swish plays under a cooldown
 * timer.
 */
using UnityEngine;

public class macetrap : MonoBehaviour, IPausable, Switchable
{

    public AudioClip swish;
    Rigidbody2D rigi;
    HingeJoint2D hinge;
    JointMotor2D motor;
    public bool ON = true, goleft, goright = true;
    public int motorSpeedMax = 390;
    private Timer soundcooldown;
    public bool fullspinclockwise;
    public bool fullspincounterclockwise;
    void Awake()
    {
        rigi = gameObject.GetComponent<Rigidbody2D>();
        hinge = gameObject.GetComponent<HingeJoint2D>();
        motor = hinge.motor;
        // Completed at once so the first swing can make a sound immediately.
        soundcooldown = new Timer(0.5f, false, false);
        soundcooldown.complete();
    }
    void FixedUpdate()
    {

        // The full-spin flags are forced again every step, and the matching limit reversal below
        // is skipped.
        if (fullspincounterclockwise && ON)
        {
            hinge.motor = motor;
            hinge.useMotor = true;
            goleft = false;
            goright = true;
        }
        if (fullspinclockwise && ON)
        {
            hinge.motor = motor;
            hinge.useMotor = true;
            goleft = true;
            goright = false;
        }
        soundcooldown.update();

        if (!ON)
        {
            motor.motorSpeed = 0;
            hinge.motor = motor;
            hinge.useMotor = false;
            goleft = false;
            goright = false;
        }

        if (ON)
        {


            // An idle motor gets speed 1 with goleft set, so swinging starts.
            if (!hinge.useMotor || motor.motorSpeed == 0)
            {

                if (!fullspincounterclockwise && !fullspinclockwise)
                {
                    motor.motorSpeed = 1;
                    hinge.motor = motor;
                    hinge.useMotor = true;
                    goleft = true;
                    goright = false;
                }
            }
        }


        if (hinge.jointAngle >= hinge.limits.max && ON&&!fullspinclockwise)
        {
            goright = true;
            goleft = false;
            hinge.motor = motor;
        }
        else if (hinge.jointAngle <= hinge.limits.min && ON && !fullspincounterclockwise)
        {
            goleft = true;
            goright = false;
            hinge.motor = motor;
        }

        // At a 0.02 s step each ramp adds 30 per step, so going from 0 to 390 takes 13 steps; the
        // checks below stop the ramp at the cap.
        if (goright && motor.motorSpeed > -motorSpeedMax && ON && !fullspinclockwise)
        {
            motor.motorSpeed -= Time.fixedDeltaTime * 1500;
            hinge.motor = motor;
        }

        if (goleft && motor.motorSpeed < motorSpeedMax && ON && !fullspincounterclockwise)
        {
            motor.motorSpeed += Time.fixedDeltaTime * 1500;
            hinge.motor = motor;
        }

        if (motor.motorSpeed <= -motorSpeedMax)
        {
            goright = false;
        }
        if (motor.motorSpeed >= motorSpeedMax)
        {
            goleft = false;
        }

        if (!fullspinclockwise && !fullspincounterclockwise)
        {
            // The swing sound needs more than 70 deg/s and an angle within 10 of half the upper
            // limit; a max of 90 gives 35 to 55.
            if (Mathf.Abs(rigi.angularVelocity) > 70)
            {
                //play sound if mace makes a hit.
                if (hinge.jointAngle >= hinge.limits.max / 2 - 10)
                {
                    if (hinge.jointAngle <= hinge.limits.max / 2 + 10)
                    {
                        if (soundcooldown.Completed)
                        {
                            soundcooldown = new Timer(0.5f, false, false);
                            ONSound();
                        }
                    }
                }
            }
        }
        else
        {
            // While spinning, the sound plays every 0.75 s if the motor runs faster than 100 in
            // either direction.
            if (soundcooldown.Completed&&Mathf.Abs(motor.motorSpeed)>100)
            {
                soundcooldown = new Timer(.75f, false, false);
                ONSound();
            }
        }
    }

    public void Activate(bool animate)
    {
        ON = true;
    }

    public void Deactivate(bool animate)
    {
        ON = false;
    }

    void ONSound()
    {
        // Each call restarts the cooldown and picks pitch 0.5–0.7 and volume 0.2–0.34 of the SFX
        // volume.
        soundcooldown.reset();
        soundcooldown.start();
        gameObject.GetComponent<AudioSource>().pitch = 0.5f + Random.Range(0, 0.2f);
        gameObject.GetComponent<AudioSource>().PlayOneShot(swish, Random.Range(0.2f, 0.34f) * AudioSfxController.GetSfxVolume());
    }

    public void Unlock() {

    }
}
