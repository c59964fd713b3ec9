/*
 * A request that finishes later: isDone once it has, and error, empty when it went well.
 * KCDKey is one.
 */
public interface IAsync
{
	bool isDone { get; }

	string error { get; }
}
