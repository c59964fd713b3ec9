// Stand-ins for Unity's legacy Animation and the Animator: nothing moves. Animation.Play makes a state
// of length 1 s that plays for that long in game time; the Animator keeps its parameters and the state
// last played, whose normalized time grows by 1 per game second from its Play.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get { return 1f; } }
	}

	public class AnimationState
	{
		public string name;
		public float length = 1f;
		public float speed = 1f;
		public float time;
		internal AnimationClip clip;
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		AnimationState current;
		float playStart;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state = states.Find(s => s.name == name);
				if (state == null)
				{
					// A name with no state gets a new state here, so the indexer never gives null.
					// Unity gives null for a name the Animation has no clip for.
					state = new AnimationState { name = name, clip = new AnimationClip { name = name } };
					states.Add(state);
				}
				return state;
			}
		}

		public AnimationClip GetClip(string name) { return this[name].clip; }

		public bool Play(string animation)
		{
			current = this[animation];
			current.time = 0f;
			playStart = Time.time;
			// This always returns true. Unity's Animation.Play returns false when there is no clip
			// of that name.
			return true;
		}

		public void Stop() { current = null; }

		public bool isPlaying { get { return current != null && Time.time - playStart < current.length; } }

		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
	}

	public enum AnimatorCullingMode { AlwaysAnimate = 0, BasedOnRenderers = 1, CullCompletely = 2 }

	public class RuntimeAnimatorController : Object { }

	public struct AnimatorStateInfo
	{
		internal int m_Name;
		internal float m_NormalizedTime;

		public int nameHash { get { return m_Name; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		public bool applyRootMotion;
		public AnimatorCullingMode cullingMode;
		public RuntimeAnimatorController runtimeAnimatorController;
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		int state;
		float stateStart;
		float playTime;

		// A stable hash of the name (CRC-32).
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (char ch in name)
			{
				crc ^= (byte)ch;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}

		T Get<T>(int id) { return parameters.TryGetValue(id, out object v) && v is T t ? t : default(T); }

		public void SetInteger(int id, int value) { parameters[id] = value; }
		public int GetInteger(int id) { return Get<int>(id); }
		public void SetFloat(int id, float value) { parameters[id] = value; }
		public float GetFloat(int id) { return Get<float>(id); }
		public void SetBool(int id, bool value) { parameters[id] = value; }
		public bool GetBool(int id) { return Get<bool>(id); }

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			state = stateNameHash;
			stateStart = float.IsInfinity(normalizedTime) ? 0f : normalizedTime;
			playTime = Time.time;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_Name = state, m_NormalizedTime = stateStart + (Time.time - playTime) };
		}
	}
}
