using System.Text.RegularExpressions;
using Device;
using Plugin.LocalNotification;
using Xunit;

namespace TorriVo.Tests
{
    /// <summary>
    /// Each screen and action started as the phone starts the app, over a fresh HOME, and driven
    /// by the phone's own input lines.
    /// </summary>
    public class DeviceTests
    {
        static Phone Start()
        {
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("torrivo").FullName);
            var phone = new Phone();
            Assert.Contains("closeButton: \"Continue\"", phone.Start());
            Assert.Contains("verbName:", phone.Input("tap Continue"));
            return phone;
        }

        static string Value(string screen, string name) => Regex.Match(screen, $"{name}: \"([^\"]*)\"").Groups[1].Value;

        [Fact]
        public void StartShowsOnboardingThenThePracticeTab()
        {
            var phone = Start();

            var screen = phone.Screen();
            Assert.Contains("tabs: [Practice] | Rhymes | Pro | Verbs | Settings", screen);
            Assert.DoesNotContain("closeButton", screen);
        }

        [Fact]
        public void PracticeRevealAndRateWritesHistory()
        {
            var phone = Start();
            // The empty label is on the History view again when it is made anew on the way back.
            phone.Input("tap historyButton");
            phone.Input("tap Rating levels");
            Assert.Contains("No answers yet", phone.Input("back"));
            phone.Input("back");

            var answer = Value(phone.Input("tap card"), "answer");
            Assert.NotEmpty(answer);
            Assert.Contains("progressText: \"1 / 100\"", phone.Input("tap correctButton"));
            var history = phone.Input("tap historyButton");

            Assert.Contains($"\"{answer}\"", history);
            Assert.Contains("star_learned", history);
        }

        [Fact]
        public void TypingColoursLettersTheHintAddsTheNextOneAndDoneRates()
        {
            var phone = Start();
            phone.Input("tap Settings");
            phone.Input("tap Answers");
            phone.Input("tap Type answers");
            phone.Input("back");
            phone.Input("tap Practice");

            // No answer starts with z or has q second: both letters are wrong, in red.
            Assert.Contains("answerInput: \"zq\" letters z=FFFF3B30 q=FFFF3B30", phone.Input("type answerInput zq"));
            // The hint keeps what is right and adds the answer's next letter, a right one, so in the
            // text colour.
            var first = phone.Input("tap hintButton");
            Assert.Matches("answerInput: \"(\\w)\" letters \\1=FF000000\n", first);
            var second = Value(phone.Input("tap hintButton"), "answerInput");
            Assert.Equal(2, second.Length);
            Assert.StartsWith(Value(first, "answerInput"), second);

            // Done rates the typed answer, counts it and brings the next card with an empty field.
            var next = phone.Input("done answerInput");
            Assert.Contains("progressText: \"1 / 100\"", next);
            Assert.Contains("answerInput: \"\"", next);
            Assert.Contains("star1:", phone.Input("tap historyButton"));
        }

        [Fact]
        public void VerbsSwipeDisablesAVerbAndATapOpensItsProfile()
        {
            var phone = Start();
            phone.Input("tap Verbs");
            Assert.Contains("[Disable] (shown on a swiped row)", phone.Input("swipe hablar"));

            Assert.Contains("spanish: \"hablar\" (crossed out)", phone.Input("tap Disable"));
            Assert.Contains("== < hablar ==", phone.Input("tap hablar"));
        }

        [Fact]
        public void VerbProfileSwipeExcludesAndRestoresAForm()
        {
            var phone = Start();
            phone.Input("tap profileButton");
            phone.Input("swipe 6");

            Assert.Matches("6\\. pronoun: \"yo\" \\(crossed out\\) +conjugation: \"[^\"]+\" \\(crossed out\\)", phone.Input("tap Exclude"));
            phone.Input("swipe 6");
            Assert.DoesNotMatch("6\\. .*crossed out", phone.Input("tap Restore"));
        }

        [Fact]
        public void SettingsSwitchTurnsRemindersOnAtThePickedTime()
        {
            var phone = Start();
            phone.Input("tap Settings");
            phone.Input("tap Reminders");

            Assert.Contains("switchView:  (on)", phone.Input("tap Daily reminder"));
            phone.Input("tap Time");
            Assert.Contains("value: \"07:30\"", phone.Input("time 07:30"));
            var reminder = Assert.Single(LocalNotificationCenter.Current.Scheduled);
            Assert.Equal((7, 30), (reminder.Schedule.NotifyTime.Value.Hour, reminder.Schedule.NotifyTime.Value.Minute));
        }

        [Fact]
        public void RhymesShowAGroupLineByLine()
        {
            var phone = Start();

            var first = Value(phone.Input("tap Rhymes"), "rhymeLines");
            var second = Value(phone.Input("tap Show next line"), "rhymeLines");

            Assert.Single(first.Split('\n'));
            Assert.StartsWith(first + "\n", second);
        }
    }
}
