namespace ObraZo.Utils.Validation
{
    /// <summary>
    /// One problem found by a validation: what it is about (Subject), how bad, the message, and
    /// the data that a view may show to let the user fix it.
    /// </summary>
    public class ValidationIssue
    {
        public ValidationIssue(object subject, ValidationSeverity severity, string message, object viewData = null)
        {
            Subject = subject;
            Severity = severity;
            Message = message;
            ViewData = viewData;
        }

        public object Subject { get; private set; }

        public ValidationSeverity Severity { get; private set; }

        public string Message { get; private set; }

        public object ViewData { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}: {1}: {2}", Severity, Subject, Message);
        }
    }
}
