/*
 * These tests drive the game's popups in a booted scene, clicking buttons, the shared background
 * or the Escape key through Host, then stepping a frame so the popup stack settles. Popups shown
 * in a row stack up with the last one on top, and each close hands the top to the popup below.
 * Callbacks write to a log or to counters so the tests can check which ones ran and in what order.
 * Back and AssertBackgroundUnder wrap the back key and the check that the background sits just
 * behind the top popup in the expected colour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class PopupsTests : SceneTest
{
    [Fact]
    public void L1_Popups()
    {
        Boot();
        List<string> log = new List<string>();
        PopupAlert alert = PopupAlert.Show("Alert", "Read me", () => log.Add("alert"));
        PopupAlertMultiText news = PopupAlertMultiText.Show("News", "Today", new List<string> { "one", "two" }, () => log.Add("read"));
        PopupMultiChoices choices = PopupMultiChoices.Show("Colour", "Pick", "One of", new Dictionary<string, UnityAction>
        {
            { "Red", () => log.Add("red") }, { "Blue", () => log.Add("blue") },
        });
        PopupEnum pick = PopupEnum.Show("Key", new object[] { KeyCode.A, KeyCode.B }, null, value => log.Add(value.ToString()), null);
        // The confirm popup is shown last, so it is on top, and the asserts below unwind the stack
        // in reverse order: confirm, enum, choices, news, alert.
        PopupConfirm confirm = PopupConfirm.Show("Title", "Message", "Yes", "No", () => log.Add("yes"), null, false);
        Host.Step();
        Assert.Same(confirm, Scene.Popups.GetTopPopup());

        Host.Click(confirm.positiveButton.gameObject);
        Host.Step();
        // Unity's overloaded == treats a destroyed object as null, so this checks that closing
        // destroyed the popup, which Assert.Null on the C# reference would not.
        Assert.True(confirm == null);
        Assert.Same(pick, Scene.Popups.GetTopPopup());
        // The enum buttons follow the order of the values passed in, so child 1 is KeyCode.B,
        // whose ToString gives "B".
        Assert.Equal("B", pick.enumValuesContainer.GetChild(1).GetComponent<PopupEnumValue>().enumValueButtonTitleText.text);

        Host.Click(pick.enumValuesContainer.GetChild(1).gameObject);
        Host.Step();
        Assert.Same(choices, Scene.Popups.GetTopPopup());
        Assert.Equal("Blue", choices.GetConfirmText(1));

        Host.Click(choices.panelButton.GetChild(1).gameObject);
        Host.Step();
        Assert.Same(news, Scene.Popups.GetTopPopup());
        Assert.Equal(new[] { "one", "two" }, System.Array.ConvertAll(news.panelText.GetComponentsInChildren<Text>(), t => t.text));

        Host.Click(news.confirmButton.gameObject);
        Host.Step();
        Assert.Same(alert, Scene.Popups.GetTopPopup());

        // The alert leaves through the background and not its button, which is why "alert" never
        // reaches the log checked below.
        Host.Click(Scene.PopupBackground);
        Host.Step();
        Assert.Null(Scene.Popups.GetTopPopup());
        Assert.False(Scene.PopupBackground.activeSelf);
        Assert.Equal(new[] { "yes", "B", "blue", "read" }, log);
        Assert.Empty(Errors);
    }

    [Fact]
    public void The_background_and_the_back_key_close_the_top_popup_only_as_it_allows()
    {
        Boot();
        int alerted = 0, refused = 0;
        // The template colour is set before the block alert is shown, and the block alert takes it
        // as its background (red).
        Scene.BasicTemplate.defaultBlockAlert.backgroundColor = Color.red;
        PopupAlert alert = PopupAlert.Show("Alert", "Read me", () => alerted++);
        PopupBlockAlert block = PopupBlockAlert.Show("Wait", "Working");
        Host.Step();
        AssertBackgroundUnder(block, Color.red);

        // Neither the background nor the back key removes a block alert; only Close does.
        Host.Click(Scene.PopupBackground);
        Back();
        Assert.Same(block, Scene.Popups.GetTopPopup());
        block.Close();
        Host.Step();
        // Once the block alert is gone, the background moves under the alert and takes that
        // alert's own colour.
        AssertBackgroundUnder(alert, alert.backgroundColor);

        PopupConfirm confirm = PopupConfirm.Show("Sure?", "", "Yes", "No", null, () => refused++, false);
        // The background click leaves the confirm popup open, but the back key closes it and runs
        // its negative callback, so refused becomes 1.
        Host.Click(Scene.PopupBackground);
        Host.Step();
        Assert.Same(confirm, Scene.Popups.GetTopPopup());
        Back();
        Assert.Equal(1, refused);

        // The last argument true gives an alert that resists both the background and the back key.
        PopupAlert forced = PopupAlert.Show("Update", "Required", () => alerted++, true);
        Host.Click(Scene.PopupBackground);
        Back();
        Assert.Same(forced, Scene.Popups.GetTopPopup());
        forced.Close();
        Host.Step();

        Back();
        Assert.Equal(1, alerted);
        Assert.Null(Scene.Popups.GetTopPopup());
        // When the stack is empty the background is hidden.
        Assert.False(Scene.PopupBackground.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void An_input_text_confirms_only_at_its_size_or_its_expected_string()
    {
        Boot();
        int confirmed = 0;
        PopupAlertInputText sized = PopupAlertInputText.Show("Pin", "Two groups of four", () => confirmed++);
        // From the asserts below, the input is cut to 9 characters ("ABCD EFGHI" becomes "ABCD
        // EFGH"), and the button is green at that length but gray at 3 characters, when clicking
        // it does nothing.
        sized.ButtonChangeColorOnInputSize(4, 9);
        // Clicked before any text is typed; confirmed is still 0 at the check further down.
        Host.Click(sized.confirmButton.gameObject);
        sized.inputField.text = "ABCD EFGHI";
        Assert.Equal("ABCD EFGH", sized.inputField.text);
        Assert.Equal(Color.green, sized.confirmButton.colors.normalColor);
        // A background click does not close the input popup, which is still on top after the gray
        // click.
        Host.Click(Scene.PopupBackground);
        sized.inputField.text = "ABC";
        Assert.Equal(Color.gray, sized.confirmButton.colors.normalColor);
        Host.Click(sized.confirmButton.gameObject);
        Host.Step();
        Assert.Same(sized, Scene.Popups.GetTopPopup());
        Assert.Equal(0, confirmed);
        sized.inputField.text = "WXYZ 1234";
        Host.Click(sized.confirmButton.gameObject);
        Host.Step();
        Assert.Equal(1, confirmed);
        Assert.Null(Scene.Popups.GetTopPopup());

        PopupAlertInputText matched = PopupAlertInputText.Show("Delete", "Type DELETE", () => confirmed++, null, false, "DEL");
        matched.ButtonChangeColorOnInputString("DELETE");
        // With the expected string "DELETE", the "DEL" passed to Show is not enough: this click
        // confirms nothing.
        Host.Click(matched.confirmButton.gameObject);
        Assert.Equal(1, confirmed);
        matched.inputField.text = "DELETE";
        Host.Click(matched.confirmButton.gameObject);
        Host.Step();
        Assert.Equal(2, confirmed);
        Assert.Null(Scene.Popups.GetTopPopup());
    }

    void Back()
    {
        // The frame after the key press lets the popup system handle the key before the caller
        // asserts.
        Host.PressKey(KeyCode.Escape);
        Host.Step();
    }

    void AssertBackgroundUnder(Popup top, Color colour)
    {
        Assert.Same(top, Scene.Popups.GetTopPopup());
        Assert.True(Scene.PopupBackground.activeSelf);
        Assert.Equal(colour, Scene.PopupBackground.GetComponent<Image>().color);
        // UI siblings draw in order, so one index below the top popup puts the background just
        // behind it and over everything else.
        Assert.Equal(top.transform.GetSiblingIndex() - 1, Scene.PopupBackground.transform.GetSiblingIndex());
    }
}
