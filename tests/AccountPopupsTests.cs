/*
 * Drives account popups through the host's simulated clicks, key presses and frame or time steps,
 * then asserts on callback counters, shown text and which popup is on top. The first test opens a
 * connect popup, stacks a code, an enter-code, a change-account and a delete-account popup over
 * it, and checks that each returns to the connect popup before it is confirmed and none is left.
 * The second checks that keys do nothing before the code field is tapped, and that Escape calls
 * the back callback. Type steps one frame after each key, so each key is handled before the next.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class AccountPopupsTests : SceneTest
{
    [Fact]
    public void L2_Account_popups()
    {
        Boot();
        // One counter per callback; each assertion below pins how many times that callback ran.
        int services = 0, signIns = 0, changes = 0, expired = 0, deleted = 0, kept = 0;
        PopupConnect connect = PopupConnect.Show("Account", "Sign in", () => signIns++);
        connect.ActivateGameServicesConnect(() => services++);
        Host.Click(connect.buttonConnectGameServices.gameObject);
        Host.Step();
        Assert.Equal(1, services);
        Assert.Same(connect, Scene.Popups.GetTopPopup());

        PopupCodeGenerated code = PopupCodeGenerated.Show("Your code", "Stay here", "Code:", "AB12 CD34 EF56", "Valid for", "", "Keep it secret");
        // Counts down from 2: "2s" at once, "1s" after one second, and after the second one the
        // expiry callback runs once and closes the popup, so the connect popup is on top again.
        code.StartCoroutine(code.SetTime(2, () => { expired++; code.Close(); }));
        Assert.Equal("2s", code.time.text);
        Host.Run(1f);
        Assert.Equal("1s", code.time.text);
        Assert.Equal(0, expired);
        Host.Run(1f);
        Assert.Equal(1, expired);
        Assert.Same(connect, Scene.Popups.GetTopPopup());

        string entered = null;
        PopupEnterCode enter = null;
        enter = PopupEnterCode.Show("Enter code", "From your other device", "OK", "3 groups of 4", () => entered = enter.inputField.text, null);
        enter.DisplayOfCodeInTheInputField(4, 14);
        enter.SetDefaultInput("AB");   // set before any key: formatted from the code typed so far, none
        Host.Click(enter.inputField.gameObject);
        // Thirteen keys: twelve characters in three groups of 4 joined by spaces give 4 * 3 + 2 =
        // 14, the limit passed above, so the thirteenth key, G, is not kept.
        Type(KeyCode.A, KeyCode.B, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.C, KeyCode.D, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.E, KeyCode.F, KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.G);
        Assert.Equal("AB12 CD34 EF56", enter.inputField.text);
        // Removing the last character keeps the spaces of the earlier groups.
        Type(KeyCode.Backspace);
        Assert.Equal("AB12 CD34 EF5", enter.inputField.text);
        Type(KeyCode.Alpha7);
        TouchScreenKeyboard keyboard = (TouchScreenKeyboard)typeof(PopupEnterCode).GetField("keyBoard", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(enter);
        // Twelve characters with no spaces come back grouped, replacing the field's "AB12 CD34
        // EF5" and the typed 7.
        keyboard.text = "AB12CD34EF57";   // the device's keyboard, done once
        keyboard.done = true;
        Host.Step();
        Assert.Equal("AB12 CD34 EF57", enter.inputField.text);
        // Emptying the keyboard's text afterwards leaves the field as it is.
        keyboard.text = string.Empty;
        Host.Step();
        Assert.Equal("AB12 CD34 EF57", enter.inputField.text);
        Host.Click(enter.confirmButton.gameObject);
        Host.Step();
        Assert.Equal("AB12 CD34 EF57", entered);

        PopupConfirmChangeAccount change = PopupConfirmChangeAccount.Show("Change account", "Your progress here is replaced", "Change", 12, "Zed", "Type YES", () => changes++);
        change.ButtonChangeColorOnInputString("YES");
        // With no input matching "YES" the confirm click does not run the callback; once the text
        // matches, the click runs it with no frame step in between.
        Host.Click(change.confirmButton.gameObject);
        Assert.Equal(0, changes);
        change.inputField.text = "YES";
        Host.Click(change.confirmButton.gameObject);
        Assert.Equal(1, changes);
        Assert.Equal("Zed", change.pseudoText.text);

        PopupConfirmDeleteAccount delete = PopupConfirmDeleteAccount.Show("Delete account", "For good?", 12, "Zed", "Delete", "Keep", () => deleted++, () => kept++);
        Host.Step();
        // A background click runs neither the delete nor the keep callback; only the negative
        // button raises kept to 1.
        Host.Click(Scene.PopupBackground);
        Host.Click(delete.negativeButton.gameObject);
        Host.Step();
        Assert.Equal(0, deleted);
        Assert.Equal(1, kept);
        Assert.Same(connect, Scene.Popups.GetTopPopup());
        // Confirming the connect popup runs sign-in once and leaves no popup.
        Host.Click(connect.confirmButton.gameObject);
        Host.Step();
        Assert.Equal(1, signIns);
        Assert.Null(Scene.Popups.GetTopPopup());
        Assert.Empty(Errors);
    }

    [Fact]
    public void The_enter_code_takes_keys_only_with_its_keyboard_open_and_the_back_key_returns_to_the_previous_popup()
    {
        Boot();
        int previous = 0;
        PopupEnterCode enter = PopupEnterCode.Show("Enter code", "From your other device", "OK", "", null, () => previous++);
        enter.DisplayOfCodeInTheInputField(4, 14);
        // The field was never tapped, so the key leaves its text empty.
        Type(KeyCode.A);
        Assert.Equal("", enter.inputField.text);
        Type(KeyCode.Escape);                            // the field never tapped: no keyboard to close
        Host.Step();
        Assert.Equal(1, previous);
        Assert.Null(Scene.Popups.GetTopPopup());
        Assert.Empty(Errors);
    }

    void Type(params KeyCode[] keys)
    {
        foreach (KeyCode key in keys)
        {
            Host.PressKey(key);
            Host.Step();
        }
    }
}
