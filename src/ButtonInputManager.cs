/*
 * Turns skill key presses and UI button clicks into static events that other code subscribes to.
 * Update polls keypad 1–4 and the top-row digits 1–4 every frame and raises Button1Pressed to
 * Button4Pressed with true. The click handlers raise the same events with false, so a subscriber
 * can tell a key from a click. Keys are ignored in the courtyard scene, and in multiplayer scenes
 * while the chat is visible. The god, power and fast mode raisers are public so other code can
 * fire them.
 */
using System;
using UnityEngine;

public class ButtonInputManager : MonoBehaviour
{
    public Joystick m_Joystick;
    private KeyCode skill1;
    private KeyCode skill2;
    private KeyCode skill3;
    private KeyCode skill4;
    public bool m_LeftyMode;

    public static event System.Action ActionButtonPressed;

    public static event System.Action<bool> Button1Pressed;

    public static event System.Action<bool> Button2Pressed;

    public static event System.Action<bool> Button3Pressed;

    public static event System.Action<bool> Button4Pressed;

    public static event System.Action GodModeTriggered;

    public static event System.Action PowerModeTriggered;

    public static event System.Action<bool> FastModeTriggered;    
	
	public static event System.Action PetTogglePressed;

    private void Awake()
    {
        this.skill1 = KeyCode.Keypad1;
        this.skill2 = KeyCode.Keypad2;
        this.skill3 = KeyCode.Keypad3;
        this.skill4 = KeyCode.Keypad4;
    }

    private void Update()
    {
        bool keysEnabled = true;
        // && binds tighter than ||, so this reads as courtyard, or (multiplayer and chat visible).
        // In the courtyard, keys stay off whether or not the chat is shown.
        if (Helper.InCourtyardScene() || Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) && ChatMP.Instance.m_IsVisible)
        {
            keysEnabled = false;
        }
        if (keysEnabled)
        {
            // GetKeyDown is true only on the frame the key goes down, so holding a key raises the
            // event once. The keypad key and the digit key both map to the same button.
            if (Input.GetKeyDown(this.skill1) || Input.GetKeyDown("1"))
            {
                ButtonInputManager.OnButton1Pressed(true);
            }
            if (Input.GetKeyDown(this.skill2) || Input.GetKeyDown("2"))
            {
                ButtonInputManager.OnButton2Pressed(true);
            }
            if (Input.GetKeyDown(this.skill3) || Input.GetKeyDown("3"))
            {
                ButtonInputManager.OnButton3Pressed(true);
            }
            if (Input.GetKeyDown(this.skill4) || Input.GetKeyDown("4"))
            {
                ButtonInputManager.OnButton4Pressed(true);
            }
        }
    }

    /// <summary>
    /// Each raiser checks for null first, because invoking an event with no subscribers would throw
    /// a NullReferenceException.
    /// </summary>
    private static void OnPetTogglePressed()
    {
		if (ButtonInputManager.PetTogglePressed != null)
        {
			ButtonInputManager.PetTogglePressed();
        }
    }
	
    private static void OnActionButtonPressed()
    {
        if (ButtonInputManager.ActionButtonPressed != null)
        {
            ButtonInputManager.ActionButtonPressed();
        }
    }

    private static void OnButton1Pressed(bool a_Pressed)
    {
        if (ButtonInputManager.Button1Pressed != null)
        {
            ButtonInputManager.Button1Pressed(a_Pressed);
        }
    }

    private static void OnButton2Pressed(bool a_Pressed)
    {
        if (ButtonInputManager.Button2Pressed != null)
        {
            ButtonInputManager.Button2Pressed(a_Pressed);
        }
    }

    private static void OnButton3Pressed(bool a_Pressed)
    {
        if (ButtonInputManager.Button3Pressed != null)
        {
            ButtonInputManager.Button3Pressed(a_Pressed);
        }
    }

    private static void OnButton4Pressed(bool a_Pressed)
    {
        if (ButtonInputManager.Button4Pressed != null)
        {
            ButtonInputManager.Button4Pressed(a_Pressed);
        }
    }

    /// <summary>
    /// No key or click in this class raises the mode events; only outside callers of these public
    /// methods do.
    /// </summary>
    public static void OnGodModeTriggered()
    {
        if (ButtonInputManager.GodModeTriggered != null)
        {
            ButtonInputManager.GodModeTriggered();
        }
    }

    public static void OnPowerModeTriggered()
    {
        if (ButtonInputManager.PowerModeTriggered != null)
        {
            ButtonInputManager.PowerModeTriggered();
        }
    }

    public static void OnFastModeTriggered(bool a_Activated)
    {
        if (ButtonInputManager.FastModeTriggered != null)
        {
            ButtonInputManager.FastModeTriggered(a_Activated);
        }
    }

    private void OnClickPetToggleButton()
    {
		ButtonInputManager.OnPetTogglePressed();
    }
	
    private void OnClickActionButton()
    {
        ButtonInputManager.OnActionButtonPressed();
    }

    /// <summary>
    /// false marks this press as coming from a UI click, as opposed to the true that Update passes
    /// for keys.
    /// </summary>
    private void OnClickButton1()
    {
        ButtonInputManager.OnButton1Pressed(false);
    }

    private void OnClickButton2()
    {
        ButtonInputManager.OnButton2Pressed(false);
    }

    private void OnClickButton3()
    {
        ButtonInputManager.OnButton3Pressed(false);
    }

    private void OnClickButton4()
    {
        ButtonInputManager.OnButton4Pressed(false);
    }
}
