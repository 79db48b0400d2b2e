/*
 * Builds a scene in code with a strings factory that has four language files and a localizer that
 * holds two labels. It then checks that label keys are replaced on load, that GetString fills in
 * arguments, and that the strings follow a change of language once InitStrings is called again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LocalisationTests : GameTest
{
    [Fact]
    public void LabelsAndStringsFollowTheCurrentLanguage()
    {
        Text yes = null, unknown = null;
        FrameLoop.RegisterScene("Strings", () =>
        {
            var strings = new GameObject("StringsFactory").AddComponent<StringsFactory>();
            strings.stringsEn = Resources.Load<TextAsset>("Strings/StringsEn");
            strings.stringsFr = Resources.Load<TextAsset>("Strings/StringsFr");
            strings.stringsDe = Resources.Load<TextAsset>("Strings/StringsDe");
            strings.stringsRu = Resources.Load<TextAsset>("Strings/StringsRu");
            yes = new GameObject("Yes").AddComponent<Text>();
            yes.text = "UI_YES";
            unknown = new GameObject("Unknown").AddComponent<Text>();
            unknown.text = "NO_SUCH_KEY";
            new GameObject("Localizer").AddComponent<StringLocalizer>().labels = new List<Text> { yes, unknown };
        });
        SceneManager.LoadScene("Strings");
        // A single 0.02 s step is enough for the localizer to have replaced the label keys.
        FrameLoop.Step(0.02f);

        Assert.Equal("Yes", yes.text);
        // A key missing from the strings becomes empty text rather than staying as the key.
        Assert.Equal("", unknown.text);
        StringsFactory strings = StringsFactory.Instance;
        Assert.Equal("New part: Horn", strings.GetString("NOTIF_PART_ACQUIRED", "Horn"));
        Assert.Equal("Return to the title screen?\nUnsaved progress is lost.", strings.GetString("PAUSE_EXIT_CONFIRM_MSG"));

        StringsFactory.currentLanguage = SystemLanguage.French;
        // InitStrings is called after each change of currentLanguage so the strings of the new
        // language are read.
        strings.InitStrings();
        Assert.Equal("Oui", strings.GetString("UI_YES"));
        Assert.Equal("Nouvelle partie : Corne", strings.GetString("NOTIF_PART_ACQUIRED", new[] { "Corne" }));

        // For this language value the factory is expected to give the English strings.
        StringsFactory.currentLanguage = (SystemLanguage)1;
        strings.InitStrings();
        Assert.Equal("Yes", strings.GetString("UI_YES"));
    }
}
