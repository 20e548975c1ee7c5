/*
 * Base class for a cancellable job that reports its progress through property-change
 * notifications. A subclass overrides Execute, and a caller usually runs it with ExecuteAsThread
 * while watching the properties. Setting Cancel to true signals m_shutdownEvent, so a worker
 * blocked on that event wakes up.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace Belveza.Forms {
	public abstract class ActionBase : INotifyPropertyChanged, IDisposable {
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Auto-reset: a Set releases one waiting thread and then resets itself, and setting Cancel
		/// back to false does not reset it.
		/// </summary>
		protected AutoResetEvent m_shutdownEvent = new AutoResetEvent(false);
		
		protected bool m_cancel = false;
		protected bool m_finished = false;
		protected bool m_hasProgress = false;
		protected int m_progressMax = 100;
		protected string m_progressText = null;
		protected int m_progressValue = 0;
		protected string m_stepText = null;

		public void Dispose() {
			m_shutdownEvent.Dispose();
		}

		public bool Cancel {
			get { return m_cancel; }
			set {
				m_cancel = value;
				// Each setter raises PropertyChanged on the thread that sets the value, which is
				// the worker thread when the job runs via ExecuteAsThread, so a UI listener
				// receives the event off the UI thread.
				if(this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs("Cancel"));
				if(value) m_shutdownEvent.Set();
			}
		}
		public bool Finished {
			get { return m_finished; }
			set {
				m_finished = value;
				if(this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs("Finished"));
			}
		}
		public bool HasProgress {
			get { return m_hasProgress; }
			set {
				m_hasProgress = value;
				if(this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs("HasProgress"));
			}
		}
		public int ProgressMax {
			get { return m_progressMax; }
			set {
				m_progressMax = value;
				if(this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs("ProgressMax"));
			}
		}
		public string ProgressText {
			get { return m_progressText; }
			set {
				m_progressText = value;
				if(this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs("ProgressText"));
			}
		}
		public int ProgressValue {
			get { return m_progressValue; }
			set {
				m_progressValue = value;
				if(this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs("ProgressValue"));
			}
		}
		public string StepText {
			get { return m_stepText; }
			set {
				m_stepText = value;
				if(this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs("StepText"));
			}
		}

		public virtual void Execute() { }
		public Thread ExecuteAsThread() {
			// The new thread is a foreground thread by default, so it keeps the process alive
			// until Execute returns; the returned Thread lets the caller Join it.
			Thread t = new Thread(new ThreadStart(this.Execute));
			t.Start();
			return t;
		}
	}
}
