using UnityEngine;
using Xunit;

public class MainMenuTests : Play
{
    [Fact]
    public void ButtonsAreLabelledInTheCurrentLanguage()
    {
        var screen = Screen;
        Assert.Contains("button: StartButtton [Start]", screen);
        Assert.Contains("button: ExitButton [Exit]", screen);
    }
}
