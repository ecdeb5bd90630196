/*
 * Runs the Prepare scene through PlayerRun with no scene argument, then checks the printed trees
 * and log and the files written to the data folder. FirstLaunch is the shared first-launch input:
 * SecondLaunchLoadsTheSaveAndGoesOnToStartUp replays it and then launches again on the same
 * folder.
 */
using System.IO;
using Xunit;

// The Prepare scene's jobs, played through the player: first launch, a second launch, a damaged save.
public class PrepareTests
{
    const string Box = "UILayer/Canvas/MessageBox(Clone)/Frame/";

    /// <summary>
    /// After each language is clicked, the tree of a different language is taken, so every capture
    /// shows a button that is not chosen; eng is clicked last, before OK. Then a new save is made,
    /// and the two message boxes are answered Ok and then No.
    /// </summary>
    internal static readonly string[] FirstLaunch = {
        "wait 5",
        "click Prepare/First/Language/jp", "tree Prepare/First/Language/zh",
        "click Prepare/First/Language/zh", "tree Prepare/First/Language/eng",
        "click Prepare/First/Language/eng", "tree Prepare/First/Language/jp",
        "click Prepare/First/Language/OK",
        "click Prepare/First/Save/New", "click Prepare/First/Save/OK",
        "wait 40", "tree UILayer/Canvas", "click " + Box + "Ok",
        "wait 40", "tree UILayer/Canvas", "click " + Box + "No",
        "wait 150",
    };

    [Fact]
    public void FirstLaunchChoosesLanguageWritesSaveShowsIntroAndGoesToStartUp()
    {
        using (var run = new PlayerRun())
        {
            string output = run.Play(FirstLaunch);

            // Each dimmed button (alpha 0.4) comes from the tree taken right after another
            // language was clicked.
            Assert.Contains("Prepare/First/Language/zh (0, 0, 0) [SpriteRenderer sprite=zh_up alpha=0.4", output);
            Assert.Contains("Prepare/First/Language/eng (-3, 0, 0) [SpriteRenderer sprite=eng_up alpha=0.4", output);
            Assert.Contains("Prepare/First/Language/jp (3, 0, 0) [SpriteRenderer sprite=jp_up alpha=0.4", output);
            // The choice made before OK is the one kept in PlayerPrefs.json.
            Assert.Contains("\"Setting_Language\":1", File.ReadAllText(run.File("PlayerPrefs.json")));
            // The main save carries the 002### prefix that CSaveFactory2 writes, and a backup is
            // written beside it.
            Assert.StartsWith("002###", File.ReadAllText(run.File("Save/save.save")));
            Assert.True(File.Exists(run.File("Save/save_backup.save")));
            Assert.Contains("[Text \"Calibrate in setting page if music and game go sync.\"]", output);
            Assert.Contains("[Text \"Start Introduction?\"]", output);
            Assert.Contains("LoadSceneAsync(\"StartUp\")", output);
        }
    }

    [Fact]
    public void SecondLaunchLoadsTheSaveAndGoesOnToStartUp()
    {
        using (var run = new PlayerRun())
        {
            run.Play(FirstLaunch);
            string save = File.ReadAllText(run.File("Save/save.save"));

            // Second launch on the same folder: no first-launch screens, no message box, and a
            // save left byte for byte as the first launch wrote it.
            string output = run.Play("wait 150", "tree");

            Assert.Contains("LoadSceneAsync(\"StartUp\")", output);
            Assert.DoesNotContain("Prepare/First", output);
            Assert.DoesNotContain("MessageBox", output);
            Assert.Equal(save, File.ReadAllText(run.File("Save/save.save")));
        }
    }

    [Fact]
    public void DamagedSaveIsReportedAndRenewedOnYesYes()
    {
        using (var run = new PlayerRun())
        {
            Directory.CreateDirectory(run.File("Save"));
            // The main file and the backup are both damaged, so neither can be loaded; both Yes
            // answers are needed before a new 002### save replaces them.
            File.WriteAllText(run.File("Save/save.save"), "002###damaged");
            File.WriteAllText(run.File("Save/save_backup.save"), "002###damaged");

            string output = run.Play("wait 40", "tree UILayer/Canvas", "click " + Box + "Yes",
                                     "wait 40", "tree UILayer/Canvas", "click " + Box + "Yes", "wait 150");

            Assert.Contains("Save corrupted! Whether to re-establish a new save?", output);
            Assert.Contains("Are you sure you want to re-establish a new save? Data will erase.", output);
            Assert.Contains("LoadSceneAsync(\"StartUp\")", output);
            string renewed = File.ReadAllText(run.File("Save/save.save"));
            Assert.StartsWith("002###", renewed);
            Assert.DoesNotContain("damaged", renewed);
        }
    }
}
