using System.Collections.Generic;

namespace TorriVo.Core.ViewModels
{
    /// <summary>
    /// The daily reminder switch and its time; State schedules the notification on each change.
    /// </summary>
    public class RemindersViewModel : TableScreenViewModel
    {
        public RemindersViewModel(State state, Theme theme) : base(theme)
        {
            // The time can be picked only while reminders are on.
            var time = new TimeInputCellViewModel(Tools.GetText(this, "time"), () => state.ReminderTime, value => state.ReminderTime = value)
            {
                InputEnabled = state.UseReminders
            };
            var useReminders = new SwitchCellViewModel(Tools.GetText(this, "useReminders"), state.UseReminders, on =>
            {
                state.UseReminders = on;
                time.InputEnabled = on;
            });

            Sections = new List<TableSection> { new TableSection(null, new CellViewModel[] { useReminders, time }) };
        }

        public override string ScreenTitle => Tools.GetText(nameof(SettingsViewModel), "general.reminders");
    }
}
