/*
 * Adapts ActivityRuntime for condition steps. The sealed ExecuteStep copies its arguments into
 * EvaluateArgs, runs the subclass's Evaluate and passes the boolean to the engine's ExecuteIf.
 */
using System.Runtime.InteropServices;

namespace AutoMate.Plugins.Runtime
{
	[ComVisible(false)]
	public abstract class ConditionalActivityRuntime : ActivityRuntime
	{
		protected ConditionalActivityRuntime()
			: base()
		{
		}

		protected abstract bool Evaluate(EvaluateArgs args);

		protected sealed override void ExecuteStep(ExecuteArgs args)
		{
			EvaluateArgs newArgs = new EvaluateArgs
			{
				Binder = args.Binder,
				Parameters = args.Parameters,
				SessionName = args.SessionName,
			};
			bool val = Evaluate(newArgs);

			Runtime.Callback.ExecuteIf(val);
		}
	}
}
