using System.Collections.Generic;
using System.Linq;

namespace ObraZo.Utils.Validation
{
    /// <summary>
    /// The issues found by a validation of one category, with the reports of its parts.
    /// </summary>
    public class ValidationReport
    {
        public ValidationReport(string category, IEnumerable<ValidationIssue> issues, IEnumerable<ValidationReport> subReports)
        {
            Category = category;
            Issues = (issues ?? Enumerable.Empty<ValidationIssue>()).ToList();
            SubReports = (subReports ?? Enumerable.Empty<ValidationReport>()).ToList();
        }

        public string Category { get; private set; }

        public IList<ValidationIssue> Issues { get; private set; }

        public IList<ValidationReport> SubReports { get; private set; }
    }
}
