/*
 * Direction of one mouse stroke as KInputManager classifies it; No means the stroke was too short
 * to be a swipe. KInputManager2 has its own nested SwipeDir.
 */
public enum SwipeDir
{
	No,
	Up,
	Dn,
	Lt,
	Rt
}
