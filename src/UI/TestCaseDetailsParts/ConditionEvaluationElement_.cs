/*
 * View controller that exposes one TestResultCheck to the test-case details view: label texts,
 * question placement, outcome choices, comparison operator and operand texts. Reads go straight to
 * the wrapped check. The outcome setters change the check and raise OnChange only when the value
 * differs. The operator setter raises a property change for SecondParameterVisibility instead.
 * Index keeps the position given by the caller.
 */
using Syteto.SQLTester.DataModel;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Syteto.SQLTester.UI.TestCaseDetailsParts
{
	/// <summary>
	/// Controller for each Result check that the {TestCase} has.
	/// </summary>
	public class ConditionEvaluationElement_ : UIControllerBase 
	{
		#region "Events"

		/// <summary>Event triggered to notify caller, content of the view have changed</summary>
		public EventHandler<EventArgs> OnChange;

		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public ConditionEvaluationElement_(int index, TestResultCheck check)
		{
			this.Index = index;
			this.check = check;
		}

		private TestResultCheck check;

		public int Index { get; private set; }
		
		public TestResultCheck Check	{ get { return check; } }
		
		public String QuestionText { get { return check.QuestionText; } }
		
		public String NegativeOutcomeLabelText { get { return check.NegativeOutcomeLabelText; } }
		
		public String PositiveOutcomeLabelText { get { return check.PositiveOutcomeLabelText; } }
		
		public Visibility QuestionInsideVisibility {
			// A short question is shown inside the element, otherwise outside; Hidden keeps its
			// layout space, unlike Collapsed.
			get { return (check.IsShortQuestion) ? Visibility.Visible : Visibility.Hidden; }
		}
		
		public Visibility QuestionOutsideVisibility {
			get { return (check.IsShortQuestion) ? Visibility.Hidden : Visibility.Visible; }
		}

		public IList<OutcomeResultItem_> PositiveOutcomeResultItems {
			get 
			{
				// Positive outcomes offer every item, while negative outcomes use the separate
				// NegativeOutcomeItems list.
				return OutcomeResultItem_.AllItems;
			}
		}

		public IList<OutcomeResultItem_> NegativeOutcomeResultItems {
			get 
			{
				return OutcomeResultItem_.NegativeOutcomeItems;
			}
		}
		
		/// <summary>
		/// The handler is copied to a local before the null test; subscribers receive null as the
		/// EventArgs.
		/// </summary>
		private void NotifyChange()
		{
			var handler = OnChange;
			if(handler != null) { handler(this, null); }
		}

		public OutcomeResultItem_ NegativeOutcomeResultItem {
			// GetFor maps the value stored on the check to the item object the bound list holds.
			get { return OutcomeResultItem_.GetFor(check.NegativeOutcomeResult); }
			set { 
				// Comparing before writing avoids raising OnChange when the same item is chosen
				// again.
				if(check.NegativeOutcomeResult != value.Result)
				{
					check.NegativeOutcomeResult = value.Result;
					NotifyChange();
				}
			}
		}
		
		public OutcomeResultItem_ PositiveOutcomeResultItem {
			get { return OutcomeResultItem_.GetFor(check.PositiveOutcomeResult); }
			set { 
				if(check.PositiveOutcomeResult != value.Result)
				{
					check.PositiveOutcomeResult = value.Result;
					NotifyChange();
				}
			}
		}
		
		public IList<CheckValueOperatorItem> CompareOperatorItemsList { get { return CheckValueOperatorItem.AllOperatorsList; } }
		
		public IList<CheckValueOperatorItem> CompareNumberOperatorItemsList { get { return CheckValueOperatorItem.IntOperatorsList; } }
		
		public CheckValueOperatorItem SelectedCompareOperatorItem {
			get { return CheckValueOperatorItem.GetFor(this.check.CheckOperator); }
			set { 
				// The operator is written without an equality test and without OnChange; only the
				// second operand's visibility is refreshed.
				this.check.CheckOperator = value.Operator;
				NotifyPropertyChange("SecondParameterVisibility");
			}
		}
		
		public String IntAText {
			get { return String.Format("{0}", this.check.IntA); }
			set {
				// Resetting to 0 first makes empty or non-numeric text store 0, e.g. " 42 " stores
				// 42 while "4x" stores 0.
				this.check.IntA = 0;
				int val = 0;
				if(!String.IsNullOrEmpty(value) && int.TryParse(value.Trim(), out val))
				{
					this.check.IntA = val;
				}
			}
		}
		
		public String StrAText {
			get { return this.check.StrA; }
			set { this.check.StrA = value; }
		}
		
		public String StrBText {
			get { return this.check.StrB; }
			set { this.check.StrB = value; }
		}
		
		public Visibility SecondParameterVisibility {
			get { 
				// The Null and NotNull operators need no second operand, so its field is hidden
				// for them.
				if(this.check.CheckOperator == CheckValueOperator.Null ||
				   this.check.CheckOperator == CheckValueOperator.NotNull) 
				{ return Visibility.Hidden; } 
				else 
				{ return Visibility.Visible; } 
			}
		}
	}
}
