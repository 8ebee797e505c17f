///////////////////////////////////////////////////////////////////////////////////
//------------------------------ WARNING ----------------------------------------//
//-- This file is generated automatically. Do not modify it unless you have kown clearly what this file is.--//
///////////////////////////////////////////////////////////////////////////////////
namespace MimeTia
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UniLinq;
	using Or.DI;

	/// <summary>
	/// Hosts a stack of views. On load start it adds each DefaultView in turn, waiting for one to
	/// finish before starting the next, then runs OnControllerLoad and only then sets progress to 1
	/// and isLoaded. A view load goes AddView, then Engine.LoadView, then OnLoadedView (which
	/// matches the pending context by path), then InternalLoadView and InternalAddView, where it is
	/// parented, sized, given its action and registered.
	/// </summary>
	public abstract class Controller : MonoBehaviour
	{
		/*********************** EventData *******************************/
		public class EventData {public ActionArgs args; public EventData(ActionArgs args) {this.args = args;}}

		/********************* Generic code **************************/
		public const string EVENT_VIEW_LOADING = "OnViewLoading";
		/// <summary>
		/// These names are sent with SendMessage to the view's GameObject; the receivers are
		/// optional.
		/// </summary>
		public const string EVENT_VIEW_ADD = "OnViewAdd";
		public const string EVENT_VIEW_REMOVE = "OnViewRemove";
		public bool isLoaded { get; private set;}
		/// <summary>
		/// The setter clamps, so assigning 1.5 stores 1 and assigning -0.2 stores 0.
		/// </summary>
		public float progress {get{return m_progress;} protected set{m_progress = Mathf.Clamp(value, 0f, 1f);}}
		[SerializeField] private DefaultView[] m_defaultViews = null;
		private float m_progress = 0f;
		/// <summary>
		/// Views are kept in the order they were added, so GetTopView returns the most recently
		/// added one.
		/// </summary>
		private List<View> m_views = new List<View>();
		
		public delegate void OnAddedViewDelegate(View view);

		/******************** Message Callback ***********/
		private void OnControllerLoadStart(Dispatcher.EventData eventData) {StartCoroutine(OnControllerLoading(eventData));}
		private IEnumerator OnControllerLoading(Dispatcher.EventData eventData) {
			foreach(var defaultView in m_defaultViews) {
				var isDone = false;
				// The callback only flips the local flag; the loop below polls it once per frame,
				// which serializes the default-view loads.
				OnAddedViewDelegate onAddDone = view=>{isDone = true;};
				AddView(defaultView.viewName, defaultView.actionName, null, onAddDone, null);
				while(!isDone) {yield return null;}
			}
			yield return StartCoroutine(OnControllerLoad(eventData));
			progress = 1f;
			isLoaded = true;
		}
		/**************** Customed code ************/
		protected virtual IEnumerator OnControllerLoad(Dispatcher.EventData eventData) {yield break;}

		/**************** Child Member Control *********/
		protected class LoadingContext{
			public string viewName;
			public string actionName;
			public ActionArgs actionArgs;
			public View parentView;
			public OnAddedViewDelegate onAddedView;
			public Engine.LoadRequest request;
			public LoadingProgress progress;
			~LoadingContext() {
				viewName = null;
				actionName = null;
				actionArgs = null;
				parentView = null;
				onAddedView = null;
				request = null;
			}
		}
		/// <summary>
		/// This is the handle AddView returns; its isDone is set only after the view is fully added
		/// and its action has loaded.
		/// </summary>
		protected class LoadingProgress : IProgress{
			public float progress { get; set; }
			public bool isDone { get; set; }
			public LoadingProgress() {}
		}
		private List<LoadingContext> m_loadingContexts = new List<LoadingContext>();
		public IProgress AddView(
			string viewName,
			string actionName,
			ActionArgs actionArgs,
			OnAddedViewDelegate onAddedView,
			View parentView
		) {
			var engine = Container.Get<Engine>();
			// Pending contexts are found later by their request's path, so a second load of the
			// same view name is refused while the first is in flight.
			if(m_loadingContexts.Any(i=>i.viewName == viewName)) {throw new Exception("既にViewを読込中です: "+viewName);}
			// A parent must already be a registered view, not one still loading.
			if(null != parentView && m_views.Count(i=>i==parentView) <= 0) {throw new Exception("親Viewが見つかりません: "+parentView.name);}
			var newContext = new LoadingContext();
			newContext.viewName = viewName;
			newContext.actionName = actionName;
			newContext.actionArgs = actionArgs;
			newContext.parentView = parentView;
			newContext.onAddedView = onAddedView;
			newContext.request = new Engine.LoadRequest(viewName, null);
			newContext.progress = new LoadingProgress();
			m_loadingContexts.Add(newContext);
			// The engine calls OnLoadedView with the loaded path and object.
			engine.LoadView(newContext.request, OnLoadedView);
			return newContext.progress;
		}
		protected IEnumerator InternalAddView(
			GameObject viewObj,
			string actionName,
			ActionArgs actionArgs,
			View parentView
		) {
			if(null == viewObj) {throw new Exception("Viewが読み込めませんでした");}
			if(null != parentView && m_views.Count(i=>i==parentView) <= 0) {throw new Exception("親Viewが見つかりません: "+parentView.name);}
			var engine = Container.Get<Engine>();
			var view = viewObj.GetComponent<View>();
			view.gameObject.SetActive(true);
			// The view stays hidden during parenting and action loading, and is shown only after
			// it is registered.
			view.Hide(true);
			/* Bind Parents */
			if(null == parentView) {view.transform.SetParent(this.transform);}
			else {view.transform.SetParent(parentView.transform);}
			view.transform.localPosition = Vector3.zero;
			view.transform.localScale = Vector3.one;
			// Moves the view to the end of its parent's children, so it is ordered after its
			// siblings.
			view.transform.SetAsLastSibling();
			if(view.transform is RectTransform) {
				var rect = view.transform as RectTransform;
				rect.pivot = Vector2.one * 0.5f;
				// With a centred pivot and zero local position, this sizes the view to the
				// engine's screen size around its parent's centre.
				rect.sizeDelta = engine.screenSize;
			}
			/* Bind action */
			if(!string.IsNullOrEmpty(actionName)) {
				var action = engine.AddAction(view, actionName);
				var eventData = new EventData(actionArgs);
				view.SendMessage(EVENT_VIEW_LOADING, eventData, SendMessageOptions.DontRequireReceiver);
				// Waits frame by frame until the added action reports isLoaded.
				while(!action.isLoaded) {yield return null;}
			}
			/* Set control */
			m_views.Add(view);
			view.SendMessage(EVENT_VIEW_ADD, SendMessageOptions.DontRequireReceiver);
			view.Hide(false);
		}
		protected IEnumerator InternalLoadView(GameObject viewObj, LoadingContext context) {
			yield return StartCoroutine(InternalAddView(viewObj, context.actionName, context.actionArgs, context.parentView));
			var view = viewObj.GetComponent<View>();
			if(context.onAddedView != null) {context.onAddedView(view);}
			// Completes the caller's progress handle, then removes the context so the same view
			// name can be loaded again.
			context.progress.progress = 1f;
			context.progress.isDone = true;
			context.progress = null;
			m_loadingContexts.Remove(context);
		}
		protected void OnLoadedView(string viewPath, GameObject viewObj) {
			View view = null;
			if(null != viewObj) {view = viewObj.GetComponent<View>();}
			if(null == viewObj || null == view) {throw new Exception(string.Format("Viewが見つかりません: {0}", viewPath));}
			// Takes the first pending context whose request path matches.
			var context = m_loadingContexts.Where(i=>i.request.path == viewPath).FirstOrDefault();
			if(context == null) {throw new Exception(string.Format("読み込みコンテキストが見つかりません: {0}", viewPath));}
			StartCoroutine(InternalLoadView(viewObj, context));
		}
		public View GetView(int index) {
			// Returns null when the index is at or past the count.
			if(m_views.Count > index) {return m_views[index];}
			return null;
		}
		public View GetView(string viewName) {
			return m_views.Where(i=>i.name == viewName).FirstOrDefault();
		}
		public View GetTopView() {
			return m_views.LastOrDefault();
		}
		public void RemoveViews() {
			// Each removal takes the view out of m_views, along with any registered child views,
			// so the loop ends when the list is empty.
			while(m_views.Count > 0) {InternalRemoveView(m_views.First());}
		}
		public void RemoveView(View view) {
			// A view that is not found becomes null, which InternalRemoveView ignores.
			InternalRemoveView(m_views.Where(i=>i == view).FirstOrDefault());
		}
		public void RemoveView(string viewName) {
			// Copied to an array because each removal changes m_views.
			var views = m_views.Where(i=>i.name == viewName).ToArray();
			foreach(var view in views) {RemoveView(view);}
		}
		protected void InternalRemoveView(View view) {
			// Unity's bool conversion is false for both null and destroyed objects.
			if(view) {
				// Children are collected first and removed depth-first, so they get
				// EVENT_VIEW_REMOVE before their parent is destroyed.
				var childs = new List<View>();
				foreach(Transform child in view.transform){
					var childView = child.GetComponent<View>();
					if(null != childView) {childs.Add(childView);}
				}
				foreach(var child in childs) {InternalRemoveView(child);}
				view.SendMessage(EVENT_VIEW_REMOVE, SendMessageOptions.DontRequireReceiver);
				m_views.Remove(view);
				Destroy(view.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Serializable so that the m_defaultViews array can be filled in the inspector.
	/// </summary>
	[Serializable]
	public class DefaultView {
		public string viewName;
		public string actionName;
	}
}
