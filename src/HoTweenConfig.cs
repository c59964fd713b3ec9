/*
 * Builds a HOTween TweenParms from a serializable set of tween settings. Delay, time scale, loops,
 * update type and each enabled property are added only when they differ from their defaults, and
 * the ease is always set.
 */
using UnityEngine;
using Holoville.HOTween;

public class HoTweenConfig
{
	[System.Serializable]
	public class TweenParmsConfig
	{
		public string name;
		public float delayTime;
		public float durationTime;
		public int loops = 1;
		public LoopType loopType;
		public float timeScale = 1;
		public bool usePos;
		public Vector3 localPosition;
		public bool useRot;
		public Vector3 localRotation;
		public bool useScale;
		public Vector3 localScale = Vector3.one;
		
		public EaseType easyTpye;
		
		public bool useFieldOfView;
		public int fieldOfView;

		//用来表示是不是倒推tween
		public bool isFrom;
		
		public UpdateType updateType;
	}
	
	/// <summary>
	/// Returns a new TweenParms on each call. For example, delayTime 0, timeScale 1, loops 1 and
	/// usePos true yield just a localPosition property plus the ease, because fields left at their
	/// defaults add no calls.
	/// </summary>
	public static TweenParms GetTweenParms( HoTweenConfig.TweenParmsConfig tpc )
	{
		TweenParms result = new TweenParms();

        if (tpc.delayTime > 0)
        {
            result.Delay(tpc.delayTime);
        }

		if( tpc.timeScale != 1 )
		{
			result.TimeScale( tpc.timeScale );
		}
		
		if( tpc.loops != 1 )
		{
			// loopType is read only here, so it has no effect while loops is 1.
			result.Loops( tpc.loops , tpc.loopType );
		}

        if (tpc.updateType != UpdateType.Update)
        {
            result.UpdateType(tpc.updateType);
        }

        // Property names are matched as strings against the object the tween is later created for,
        // so that object must expose members with these exact names.
        if (tpc.usePos)
        {
            result.Prop("localPosition", tpc.localPosition);
        }

        if (tpc.useRot)
        {
            result.Prop("localRotation", tpc.localRotation);
        }

        if (tpc.useScale)
        {
            result.Prop("localScale", tpc.localScale);
        }

        if (tpc.useFieldOfView)
        {
            result.Prop("fieldOfView", tpc.fieldOfView);
        }
		
		result.Ease( (EaseType)( tpc.easyTpye) );
		
		return result;
	}
	
	
}
