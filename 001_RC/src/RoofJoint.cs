/*
 * Manages a breakable roof. A collision whose relative speed reaches RoofHealth starts a coroutine
 * that, after CrackDelay seconds, hides the roof, shows its broken pieces at the roof's position,
 * and plays a crash sound. A static flag records whether the roof joint is enabled, and its setter
 * raises OnRoofStateChanged.
 */
using RC;
using RC.CarElement;
using System.Collections;
using UnityEngine;

public class RoofJoint : MonoBehaviour
{
    public GameObject brokenObjects;

    [SerializeField]
    private float RoofHealth = 800f;
    [SerializeField]
    private float CrackDelay = 0.1f;

    public delegate void RoofStateAction(bool state);
    public static event RoofStateAction OnRoofStateChanged;

    static bool enableRoofJoint = false;


    /// <summary>
    /// Assigning through this property notifies subscribers with the new value. Writing the field
    /// directly does not.
    /// </summary>
    public static bool EnableRoofJoint { get => enableRoofJoint;
        set
        {
            enableRoofJoint = value;
            if (OnRoofStateChanged != null)
            {
                OnRoofStateChanged(value);
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        // Compares the relative speed of the impact against the health value. With the default of
        // 800, any impact of 800 or more starts the break.
        if (coll.relativeVelocity.magnitude >= RoofHealth)
        {
            StartCoroutine(IEChangeState());
        }
    }

    private IEnumerator IEChangeState()
    {
        yield return new WaitForSeconds(CrackDelay);
        ChangeState(false);
    }

    public void ChangeState(bool state)
    {
        if (state == true)
        {
            brokenObjects.transform.position = transform.position;
            brokenObjects.SetActive(false);
            gameObject.SetActive(true);
        }
        else
        {
            brokenObjects.transform.position = transform.position;
            brokenObjects.SetActive(true);
            gameObject.SetActive(false);
            // The crash sound plays only if it is not already playing, so several roofs breaking
            // together do not stack the sound.
            if (!AudioManager.IsFxActive(AudioManager.ClipNameID.Part_crash))
            {
                AudioManager.PlayHitFx(AudioManager.ClipNameID.Part_crash);
            }
            // Uses the property setter so that OnRoofStateChanged fires with false.
            EnableRoofJoint = false;
        }
    }

    public void SwitchRoof(bool state)
    {
        // Writes the static field directly, so no OnRoofStateChanged event is raised. In both
        // branches the broken pieces stay hidden; only ChangeState(false) shows them.
        enableRoofJoint = state;
        if (state == true)
        {
            brokenObjects.transform.position = transform.position;
            brokenObjects.SetActive(false);
            gameObject.SetActive(true);
        }
        else
        {
            brokenObjects.transform.position = transform.position;
            brokenObjects.SetActive(false);
            gameObject.SetActive(false);
        }
    }
}
