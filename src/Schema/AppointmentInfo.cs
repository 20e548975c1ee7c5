using System;

namespace Belveza.Forms.Schema
{
    /// <summary>
    /// One appointment shown by WinFormsControlBuilder.CreateSchedulerControl.
    /// </summary>
    public class AppointmentInfo
    {
        public DateTime Date { get; set; }
        public TimeSpan Duration { get; set; }
        public string Caption { get; set; }
    }
}
