using UnityEngine;
using Xunit;

public class PopupsTests : SceneTest
{
    [Fact]
    public void A_confirm_popup_is_stacked_and_its_positive_button_runs_the_callback_and_closes_it()
    {
        Boot();
        bool confirmed = false;
        PopupConfirm popup = PopupConfirm.Show("Title", "Message", "Yes", "No", () => confirmed = true, null, false);
        Host.Step();
        Assert.Same(popup, Scene.Popups.GetTopPopup());

        Host.Click(popup.positiveButton.gameObject);
        Host.Step();

        Assert.True(confirmed);
        Assert.True(popup == null);
        Assert.Null(Scene.Popups.GetTopPopup());
    }
}
