/*
 * Forwards page views to the kairo.unity.analytics tracker, under PROPERTY_ID or a caller-given
 * id.
 */
using System;
using kairo.unity.analytics;

namespace analytics
{

	public class AnalyticsTracker{
		private const  string PROPERTY_ID="UA-00000000-0";
		public AnalyticsTracker(){
		}
		public static void TrackPageView(bool packageName,params string[] p){
			TrackPageViewId(packageName, PROPERTY_ID, p);
		}
		public static void TrackPageViewId(bool packageName , string id, params string[] p){
			String str=string.Empty;
			// A slash goes only between parts, so ("title","shop") becomes "title/shop", and no
			// parts gives an empty name.
			for (int i = 0; i < p.Length; i++) {
				if(i!=0){
					str+="/";
				}
				str+=p[i];
			}
			kairo.unity.analytics.AnalyticsTracker.TrackPageView(packageName, id, new string[]{str});
		}
		public static void DispatchPageView(){
		}
	}
}
