// Stand-in for DevExpress XtraScheduler (see README.md, Stand-ins): the storage keeps the
// appointments; the control lists them by start time (the calendar views are not rebuilt).
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraScheduler
{
    /// <summary>
    /// An appointment made by CreateAppointment appears only after it is added to Appointments.
    /// Adding, removing or clearing appointments rebuilds the list, but editing an appointment's
    /// fields afterwards does not, and changes to dependencies or resources are never shown.
    /// Between BeginInit and EndInit the list is not rebuilt.
    /// </summary>
    public enum AppointmentType { Normal, Pattern, Occurrence, ChangedOccurrence, DeletedOccurrence }

    public enum SchedulerViewType { Day, Week, Month, Timeline, WorkWeek, Gantt, FullWeek, Agenda, Year }

    public class Appointment
    {
        internal Appointment(AppointmentType type, DateTime start, TimeSpan duration, string subject)
        {
            Type = type; Start = start; Duration = duration; Subject = subject;
        }

        public AppointmentType Type { get; }
        public DateTime Start { get; set; }
        public TimeSpan Duration { get; set; }
        public DateTime End { get => Start + Duration; set => Duration = value - Start; }
        public string Subject { get; set; }
    }

    public class PersistentObjectStorage<T> : Collection<T>
    {
        internal event Action Changed;
        /// <summary>
        /// AutoReload is only stored here and has no effect; in DevExpress it makes the storage
        /// reload when its bound data changes.
        /// </summary>
        public bool AutoReload { get; set; } = true;
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); Changed?.Invoke(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(); }
    }

    public class AppointmentStorage : PersistentObjectStorage<Appointment> { }
    public class AppointmentDependencyStorage : PersistentObjectStorage<object> { }
    public class ResourceStorage : PersistentObjectStorage<object> { }

    public class SchedulerDataStorage : Component
    {
        public AppointmentStorage Appointments { get; } = new AppointmentStorage();
        public AppointmentDependencyStorage AppointmentDependencies { get; } = new AppointmentDependencyStorage();
        public ResourceStorage Resources { get; } = new ResourceStorage();

        public Appointment CreateAppointment(AppointmentType type, DateTime start, TimeSpan duration, string subject)
            => new Appointment(type, start, duration, subject);
    }

    public class SchedulerControl : UserControl, ISupportInitialize
    {
        readonly ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        SchedulerDataStorage storage;
        bool initializing;

        public SchedulerControl()
        {
            list.Columns.Add("Start", 130);
            list.Columns.Add("End", 130);
            list.Columns.Add("Subject", 300);
            Controls.Add(list);
        }

        public SchedulerViewType ActiveViewType { get; set; } = SchedulerViewType.Day;

        public SchedulerDataStorage DataStorage
        {
            get => storage;
            set
            {
                if (storage != null) storage.Appointments.Changed -= Reload;
                storage = value;
                if (storage != null) storage.Appointments.Changed += Reload;
                Reload();
            }
        }

        public void BeginInit() => initializing = true;
        public void EndInit() { initializing = false; Reload(); }

        void Reload()
        {
            if (initializing) return;
            list.BeginUpdate();
            list.Items.Clear();
            if (storage != null)
                foreach (var a in storage.Appointments.OrderBy(a => a.Start))
                    list.Items.Add(new ListViewItem(new[] { a.Start.ToString("g"), a.End.ToString("g"), a.Subject }) { Tag = a });
            list.EndUpdate();
        }
    }
}
