/*
 * Reports a flick when a drag covers at least distance pixels within time seconds. OnBeginDrag
 * records the start point and time, and OnEndDrag measures the gesture and passes a Param to the
 * single listener set by SetLister. With no listener both handlers return early.
 */
using MimeTia;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Or.Events
{
	public class FlickEventer : MonoBehaviour , IBeginDragHandler , IDragHandler , IEndDragHandler
	{
		public class Param
		{
			public float distance;
			public float time;
			public float angle;
			public GameObject flickObj;
		}
		
		public float distance = 50.0f;
		public float time = 0.5f;
		
		Vector2 m_startPosition = new Vector2();
		Vector2 m_endPosition = new Vector2();
		float m_startTime = 0.0f;
		float m_endTime = 0.0f;

		bool m_isFlick = false;

		public delegate void  OnFlickDelegate(Param flickParam);  

		OnFlickDelegate m_onFlick;
		
		public void  CleanLister()
		{
			m_onFlick = null;
			
		}
		
		public  void  SetLister(OnFlickDelegate onflick)
		{			
			if(onflick == null) return;           
			// Cleared first, so the call replaces any earlier listener rather than adding to it.
			m_onFlick = null;
			m_onFlick += onflick;

		}           
		
	    public void OnBeginDrag( PointerEventData eventData)
		{
			if(m_onFlick == null){ return; }
			
			if(m_isFlick){
				m_isFlick = false;
			}
			
			m_startPosition = eventData.position;
			m_startTime  = Time.time;	
		}
		

		public void OnEndDrag(PointerEventData eventData)
		{
			if(m_onFlick == null){ return; }
			
			m_endPosition = eventData.position;
			
			float dis = Vector2.Distance(m_startPosition , m_endPosition); 
			
			// With the default 50, a 40-pixel drag is ignored.
			if(dis < distance) { 	return; };
			
			m_endTime = Time.time;
			
			if((m_endTime-m_startTime) > time) { return ; } ;
			
			
			m_isFlick = true;
			
			float angle_x  = m_endPosition.x- m_startPosition.x;
			float angle_y = m_endPosition.y- m_startPosition.y;
			
			// Degrees counterclockwise from the positive x axis, in -180 to 180: a drag from (0,0)
			// to (0,100) gives 90, a leftward drag gives 180.
			float angle = Mathf.Atan2(angle_y, angle_x) * Mathf.Rad2Deg;
			
			Param param = new Param();
			param.angle = angle;
			param.time = (m_endTime-m_startTime);
			param.distance = dis;
			param.flickObj = this.gameObject;
			
			OnFlick(param);
		}
    	

		/// <summary>
		/// Unity's event system picks the drag target by its IDragHandler, so this empty handler
		/// lets the begin and end drag events reach this component.
		/// </summary>
		public void OnDrag(PointerEventData eventData)
		{

		}
				
		void OnFlick (Param param)
		{
			m_onFlick(param);
		}
	}
}
