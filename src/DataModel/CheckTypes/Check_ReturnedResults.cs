/*
 * Checks whether the query returned any data, using result.dataRowsCount only. A count above zero
 * sets the positive outcome. Otherwise it sets the negative outcome along with an explanatory
 * message. The constructors mirror the other check types: a default constructor, a copy
 * constructor and an XML-loading one.
 */
using System.Xml;

namespace Syteto.SQLTester.DataModel.CheckTypes
{
    internal class Check_ReturnedResults : TestResultCheck
    {
        #region Constructors...
        
        public Check_ReturnedResults()
            : base(CheckConditionType.ReturnedResults)
        {}

        public Check_ReturnedResults(TestResultCheck copyFrom)
            : base(copyFrom)
        {}

        public Check_ReturnedResults(XmlNode xml)
            : base(xml)
        {
            // This reassignment after the XML load ensures the instance reports the
            // ReturnedResults kind.
            CheckType = CheckConditionType.ReturnedResults;
        }
        
        #endregion // Constructors...
        #region Properties...
        
        public override string QuestionText
        {
            get { return "Returns Data?"; }
        }
        
        #endregion // Properties...
        #region Public functions...
        
        public override void Evaluate(TestCaseResult result)
        {
            // A count of zero or below, including a negative count, takes the failure branch.
            if(result.dataRowsCount > 0)
            {
                result.finalOutcome = PositiveOutcomeResult;
            }
            else
            {
                result.evaluationMessage = "Query did not return any data. It was expected to return some data.";
                result.finalOutcome = NegativeOutcomeResult;
            }
        }
        
        #endregion // Public functions...
    }
}
