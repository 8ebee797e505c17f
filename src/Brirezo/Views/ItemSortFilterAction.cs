/*
 * Base for actions that let the user change item sorting and filtering. Results are reported
 * through events, not a return value. Args carries the starting job id, sort key and optional
 * equipment type. Subclasses call the three-argument OnChanged to raise ChangedEvent, or the
 * single-string OnChanged to raise SupplyChangedEvent. The generic subclass adds typed access to
 * its view.
 */
using System;
using Brirezo.Core;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Services;
using Brirezo.Models;
using Or.Serialization;
using Or.DI;

namespace Brirezo.Views
{
	public abstract class ItemSortFilterAction : Brirezo.Core.Action
	{
		public class Args : ActionArgs
		{
			public int jobId;
			public string sortType;
			public string equipType;
			/// <summary>
			/// equipType defaults to null. The weapon sort action treats null or empty as "no
			/// equipment filter" and hides that panel.
			/// </summary>
			public Args(int jobId, string sortType, string equipType = null)
			{
				this.jobId = jobId;
				this.sortType = sortType;
				this.equipType = equipType;
			}
		}

		public event System.Action<int, string, string> ChangedEvent;
		public event System.Action<string> SupplyChangedEvent;

		protected ItemSortFilterAction()
		{
			
		}

		protected void OnChanged(int jobId, string sortType, string equipType = null)
		{
			if (ChangedEvent != null) {
				ChangedEvent(jobId, sortType, equipType);
			}
		}
		/// <summary>
		/// Calling OnChanged() with no arguments picks this overload and reports "all".
		/// </summary>
		protected void OnChanged(string _supplySortType = "all")
		{
			if (SupplyChangedEvent != null) {
				SupplyChangedEvent(_supplySortType);
			}
		}
	}

	public abstract class ItemSortFilterAction<TView> : ItemSortFilterAction where TView : Brirezo.Core.View
	{
		/// <summary>
		/// This runs GetComponent on every access rather than caching the result.
		/// </summary>
		public TView view { get { return GetComponent<TView>(); } }

		protected ItemSortFilterAction()
		{
			
		}
	}
}
