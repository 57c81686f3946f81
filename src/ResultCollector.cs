/// <summary>
/// Receives the value of an evaluated expression: the generated code hands its result to the
/// public Result setter, and the evaluator reads it back once the code has run.
/// </summary>
public sealed class ResultCollector
{
	private object result;
	private bool hasResult;

	public object Result
	{
		set
		{
			result = value;
			hasResult = true;
		}
	}

	/// <summary>
	/// Whether the code set a result (null included).
	/// </summary>
	internal bool HasResult()
	{
		return hasResult;
	}

	internal object GetResult()
	{
		return result;
	}
}
