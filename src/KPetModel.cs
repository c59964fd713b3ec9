/*
 * Drives the pet's Animator through integer parameters that are grouped into modes. PlayAnimation
 * sets baseState when it is given a mode value, then writes the request into that mode's own
 * parameter. Update samples layer 0 each frame; once the animator reaches a mode's entry state, it
 * clears baseState to -1 and sets the mode's default sub-state. Update also returns finished
 * side-step and skill clips to Run and cycles idle clips in show mode. Both methods depend on the
 * animator that only Awake creates.
 */
using UnityEngine;

public class KPetModel : MonoBehaviour {
	public static KPetModel Instance;

	private static int _runState;
	private static int _failState;

	public string petName;

	public RuntimeAnimatorController controller;
	public GameObject[] clothesModels;
	[HideInInspector]
	public int clothesIndex;

	[HideInInspector]
	public GameObject clothe;
	[HideInInspector]
	public Animator animator;

	[HideInInspector]
	public Transform back;

	private static int baseState = Animator.StringToHash("baseState");

	private static int runState = Animator.StringToHash("runState");
	private static int failState = Animator.StringToHash("failState");
	private static int superManState = Animator.StringToHash("superManState");
	private static int skillState = Animator.StringToHash("skillState");
	private static int sliderState = Animator.StringToHash("sliderState");
	private static int showState = Animator.StringToHash("showState");

	/// <summary>
	/// Full-path hashes of base-layer states, compared against AnimatorStateInfo.nameHash.
	/// </summary>
	private static int RunMode = Animator.StringToHash("base.RunMode");
	private static int Run = Animator.StringToHash("base.Run");
	private static int Jump = Animator.StringToHash("base.Jump");
	private static int Roll = Animator.StringToHash("base.Roll");
	private static int Fall = Animator.StringToHash("base.Fall");
	private static int Left = Animator.StringToHash("base.Left");
	private static int Right = Animator.StringToHash("base.Right");

	private static int SliderMode = Animator.StringToHash("base.SliderMode");
	private static int Sliding = Animator.StringToHash("base.Sliding");

	private static int SuperManMode = Animator.StringToHash("base.SuperManMode");
	private static int SuperMan = Animator.StringToHash("base.SuperMan");
	private static int SuperManLeft = Animator.StringToHash("base.SuperManLeft");
	private static int SuperManRight = Animator.StringToHash("base.SuperManRight");

	private static int FailMode = Animator.StringToHash("base.FailMode");
	private static int Fail1 = Animator.StringToHash("base.Fail1");

	private static int SkillMode = Animator.StringToHash("base.SkillMode");
	private static int Skill1 = Animator.StringToHash("base.Skill1");
	private static int Skill2 = Animator.StringToHash("base.Skill2");

	private static int SHOW_MODE = Animator.StringToHash("base.ShowMode");
	private static int STAND = Animator.StringToHash("base.Stand");
	private static int SHOW1 = Animator.StringToHash("base.Show1");
	private static int SHOW2 = Animator.StringToHash("base.Show2");

	/// <summary>
	/// Values are written straight into animator integer parameters. Each mode is a multiple of
	/// 1000 and its sub-states follow it, so Skill2 is 5002 under SkillMode 5000.
	/// </summary>
	public enum AnimatorState : int {
		RunMode = 1000,
		Run = 1001,
		Jump = 1002,
		Left = 1003,
		Right = 1004,
		Roll = 1005,

		SliderMode = 2000,
		Sliding = 2002,

		SuperManMode = 3000,
		SuperMan = 3001,
		SuperManLeft = 3002,
		SuperManRight = 3003,

		FailMode = 4000,
		Fail1 = 4001,

		SkillMode = 5000,
		Skill1 = 5001,
		Skill2 = 5002,

		ShowMode = 6000,
		Stand = 6001,
		Show1 = 6002,
		Show2 = 6003,
	}

	private AnimatorState targetState;
	private AnimatorState targetSkillState;
	private AnimatorState _animationMode = AnimatorState.RunMode;
	private AnimatorState curAnimatorState;

	private int random;
	private float timestamp;
	private float time;
	private AnimatorState curAnimationState;

	private AnimatorStateInfo animatorStateInfo;

	/// <summary>
	/// Only the first clothes model is built. Culling always animates so the handshake in Update
	/// keeps advancing off screen, and root motion is off so KPet alone positions the pet. The back
	/// node found here is where KPet.SetModule mounts modules.
	/// </summary>
	void Awake() {
		Instance = this;
		clothesIndex = 0;
		if(clothesIndex < clothesModels.Length) {
			clothe = TransformUtils.Instantiate(clothesModels[clothesIndex], transform);
			animator = clothe.GetComponent<Animator>();
			animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			animator.runtimeAnimatorController = controller;
			animator.applyRootMotion = false;
			//获得后背节点
			back = GetChildByName(clothe.transform, "Loback_A");
			PlayAnimation(AnimatorState.ShowMode);
		}
	}

	/// <summary>
	/// Searches depth-first, checking each child before its descendants, and returns the first
	/// match or null.
	/// </summary>
	public Transform GetChildByName(Transform parent, string searchName) {
		if(parent == null) {
			return null;
		}
		foreach(Transform child in parent) {
			if(child.name == searchName) {
				return child;
			}
			Transform found = GetChildByName(child, searchName);
			if(found != null) {
				return found;
			}
		}
		return null;
	}

	public void PlayAnimation(AnimatorState playerState, bool force = false) {
		// Example: PlayAnimation(SkillMode) sets baseState to 5000, resets the skill target to
		// Skill1 and writes 5001 to skillState. A following PlayAnimation(Skill2) keeps the mode
		// and writes 5002.
		if(playerState == AnimatorState.RunMode || playerState == AnimatorState.SliderMode || playerState == AnimatorState.FailMode || playerState == AnimatorState.SuperManMode || playerState == AnimatorState.SkillMode || playerState == AnimatorState.ShowMode) {
			_animationMode = playerState;
			animator.SetInteger(baseState, (int)_animationMode);
			if(_animationMode == AnimatorState.SkillMode) {
				targetSkillState = AnimatorState.Skill1;
			}
		}
		switch(_animationMode) {
			case AnimatorState.RunMode:
				if(force) {
					targetState = playerState;
					animator.SetInteger(runState, (int)playerState);
				} else if(animatorStateInfo.nameHash == Skill1 || animatorStateInfo.nameHash == Skill2) {
					return;
				} else {
					targetState = playerState;
					animator.SetInteger(runState, (int)playerState);
					if(playerState == AnimatorState.Jump) {
						// Restarts Jump from its beginning, so a jump requested during a jump
						// replays.
						animator.Play(Jump, -1, 0);
					}
				}
				break;
			case AnimatorState.SliderMode:
				animator.SetInteger(sliderState, (int)playerState);
				break;
			case AnimatorState.SuperManMode:
				animator.SetInteger(superManState, (int)playerState);
				break;
			case AnimatorState.FailMode:
				switch(playerState) {
					// Only Fail1 is stored and other values change nothing. _failState is static,
					// so all models share it.
					case AnimatorState.Fail1:
						_failState = (int)playerState;
						animator.SetInteger(failState, _failState);
						break;
				}
				break;
			case AnimatorState.SkillMode:
				switch(playerState) {
					case AnimatorState.Skill1:
					case AnimatorState.Skill2:
						targetSkillState = playerState;
						break;
				}
				// A non-skill value leaves the last skill target in place.
				animator.SetInteger(skillState, (int)targetSkillState);
				break;
			case AnimatorState.ShowMode:
				animator.SetInteger(showState, (int)playerState);
				break;
		}
	}

	void Update() {
		animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
		switch(_animationMode) {
			case AnimatorState.RunMode:
				// Reaching the entry state means the mode switch has taken effect. Resetting
				// baseState to -1 stops the switch from firing again, and the sub-parameter moves
				// on to the looping state.
				if(animatorStateInfo.nameHash == RunMode) {
					animator.SetInteger(baseState, -1);
					animator.SetInteger(runState, (int)AnimatorState.Run);
				} else if(animatorStateInfo.normalizedTime >= 1) {
					if((animatorStateInfo.nameHash == Left || animatorStateInfo.nameHash == Right)) {
						animator.SetInteger(runState, (int)AnimatorState.Run);
					} else if(animatorStateInfo.nameHash == Skill1 || animatorStateInfo.nameHash == Skill2) {
						animator.SetInteger(runState, (int)AnimatorState.Run);
					}
				}
				break;
			case AnimatorState.SliderMode:
				if(animatorStateInfo.nameHash == SliderMode) {
					animator.SetInteger(baseState, -1);
					animator.SetInteger(sliderState, (int)AnimatorState.Sliding);
				}
				break;
			case AnimatorState.SuperManMode:
				if(animatorStateInfo.nameHash == SuperManMode) {
					animator.SetInteger(baseState, -1);
					animator.SetInteger(superManState, (int)AnimatorState.SuperMan);
				}
				break;
			case AnimatorState.FailMode:
				if(animatorStateInfo.nameHash == FailMode) {
					animator.SetInteger(baseState, -1);
					animator.SetInteger(failState, _failState);
				}
				break;
			case AnimatorState.SkillMode:
				if(animatorStateInfo.nameHash == SkillMode) {
					animator.SetInteger(baseState, -1);
					animator.SetInteger(skillState, (int)targetSkillState);
				}
				break;
			case AnimatorState.ShowMode:
				if(animatorStateInfo.nameHash == SHOW_MODE) {
					animator.SetInteger(baseState, -1);
					animator.SetInteger(showState, (int)AnimatorState.Stand);
				} else if(animatorStateInfo.normalizedTime >= 1) {
					if(animatorStateInfo.nameHash == STAND || animatorStateInfo.nameHash == SHOW1 || animatorStateInfo.nameHash == SHOW2) {
						time = Time.time;
						// Allows at most one new idle pick per second.
						if(time - timestamp < 1) {
							return;
						}
						// Random.Range with ints excludes 100, so the values run from 1 to 99, and
						// the 49 values from 51 to 99 pick Show1. Any state other than Stand,
						// including the initial default, leads back to Stand. Show2 is never
						// chosen here.
						if(curAnimationState == AnimatorState.Stand) {
							random = Random.Range(1, 100);
							if(random > 50) {
								curAnimationState = AnimatorState.Show1;
							} else {
								curAnimationState = AnimatorState.Stand;
							}
						} else
							curAnimationState = AnimatorState.Stand;
						timestamp = time;
						animator.SetInteger(showState, (int)curAnimationState);
					}
				}
				break;
		}
	}
}
