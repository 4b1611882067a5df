using System;

namespace Syteto.SQLTester.DataModel
{
	/// <summary>
	/// The result of a check evaluated.
	/// </summary>
	public class CheckEvaluationResult
	{
		public CheckOutcome Outcome { get; set; }
		
		public String Message { get; set; }
	}
}
