/// <summary>
/// A loading operation that finishes on a later frame.
/// </summary>
public interface IAsyncOperation
{
	bool isDone { get; }
}
