/*
 * Checks the messages of two timer validators on a TestModel that starts at a fixed instant T0.
 * ModelTimersValidator covers the calculation period, calculation time step and output time step;
 * RestartTimeRangeValidator covers the save state start, stop and step. Each helper turns the
 * issues into "subject: message" strings, so one assertion fixes both the texts and their order.
 */
using System;
using System.Linq;
using ObraZo.Shell.Core.Workflow;
using ObraZo.Shell.Core.Workflow.Restart;
using ObraZo.Utils.Validation;
using Xunit;

namespace ObraZo.Shell.Core.Tests
{
    public class ValidatorTest
    {
        private static readonly DateTime T0 = new DateTime(2014, 3, 5);

        private static TestModel Model(TimeSpan period, TimeSpan timeStep, bool writeRestart = true)
        {
            // period is measured from T0, so a negative period puts StopTime before StartTime.
            // WriteRestart is on unless asked otherwise.
            return new TestModel { StartTime = T0, StopTime = T0 + period, TimeStep = timeStep, WriteRestart = writeRestart };
        }

        private static string[] Messages(TestModel model, TimeSpan outputTimeStep)
        {
            var issues = new ModelTimersValidator().ValidateModelTimers(model, outputTimeStep, "view").ToList();
            // Every model timer issue is expected to be an error that carries the view data passed
            // in.
            Assert.All(issues, i => Assert.Equal(ValidationSeverity.Error, i.Severity));
            Assert.All(issues, i => Assert.Equal("view", i.ViewData));
            return issues.Select(i => i.Subject + ": " + i.Message).ToArray();
        }

        [Fact]
        public void ModelTimersValidatorReportsAStopTimeBeforeTheStartTime()
        {
            // One hour with a 10-minute step and 30-minute output gives 60/10 = 6 and 60/30 = 2,
            // both whole numbers, so there is no issue.
            Assert.Empty(Messages(Model(TimeSpan.FromHours(1), TimeSpan.FromMinutes(10)), TimeSpan.FromMinutes(30)));

            Assert.Equal(new[] { "Calculation period: The calculation period must be positive." },
                Messages(Model(TimeSpan.FromHours(-1), TimeSpan.FromMinutes(10)), TimeSpan.FromMinutes(30)));
        }

        [Fact]
        public void ModelTimersValidatorReportsStepsThatAreNotPositiveOrNotMultiples()
        {
            // 500 ms counts as 0 s at the default resolution of a second.
            Assert.Equal(new[] { "Time step: The calculation time step must be positive" },
                Messages(Model(TimeSpan.FromHours(1), TimeSpan.FromMilliseconds(500)), TimeSpan.FromMinutes(30)));

            // 65 minutes gives 65/10 = 6.5 and 65/30, also not whole, so the period is a multiple
            // of neither step and two messages follow in this order.
            Assert.Equal(new[]
                {
                    "Calculation period: The calculation period should be a multiple of the calculation time step.",
                    "Calculation period: The calculation period should be a multiple of the output time step."
                },
                Messages(Model(TimeSpan.FromMinutes(65), TimeSpan.FromMinutes(10)), TimeSpan.FromMinutes(30)));

            // Here the period fits both steps, but the 5-minute output step is no multiple of the
            // 10-minute calculation step.
            Assert.Equal(new[] { "Output time step: The output time step should be a multiple of the calculation time step." },
                Messages(Model(TimeSpan.FromHours(1), TimeSpan.FromMinutes(10)), TimeSpan.FromMinutes(5)));
        }

        private static string[] RestartMessages(TestModel model, bool useTimeRange, TimeSpan start, TimeSpan stop, TimeSpan step)
        {
            // start and stop are offsets from T0, which is also the model's own start time.
            var report = RestartTimeRangeValidator.ValidateRestartTimeRangeSettings(useTimeRange, T0 + start, T0 + stop, step, model);
            Assert.Equal("Restart time range settings", report.Category);
            return report.Issues.Select(i => i.Subject + ": " + i.Message).ToArray();
        }

        [Fact]
        public void RestartTimeRangeValidatorReportsASaveStateRangeOutsideTheRun()
        {
            var model = Model(TimeSpan.FromHours(6), TimeSpan.FromMinutes(10));

            // In a 6-hour run, 20 minutes after the start is 2 whole steps and 5 hours is before
            // the stop, so the range is valid.
            Assert.Empty(RestartMessages(model, true, TimeSpan.FromMinutes(20), TimeSpan.FromHours(5), TimeSpan.FromHours(1)));

            // Ten minutes before the start and an hour past the stop give one message for each
            // end.
            Assert.Equal(new[]
                {
                    "Save state start time: The save state start time must be expressed by Start time plus an positive integer multiple of the time step and before stop time",
                    "Save state stop time: The save state stop time must be expressed by Start time plus an positive integer multiple of the save state time step and not after stop time"
                },
                RestartMessages(model, true, TimeSpan.FromMinutes(-10), TimeSpan.FromHours(7), TimeSpan.FromHours(1)));

            // Nothing is checked without a restart to write or without a time range.
            Assert.Empty(RestartMessages(model, false, TimeSpan.FromMinutes(-10), TimeSpan.FromHours(7), TimeSpan.Zero));
            // With WriteRestart off, even the out-of-range times and the zero step report nothing.
            Assert.Empty(RestartMessages(Model(TimeSpan.FromHours(6), TimeSpan.FromMinutes(10), false),
                true, TimeSpan.FromMinutes(-10), TimeSpan.FromHours(7), TimeSpan.Zero));
        }

        [Fact]
        public void RestartTimeRangeValidatorReportsAReversedRangeAndABadStep()
        {
            var model = Model(TimeSpan.FromHours(6), TimeSpan.FromMinutes(10));

            // A stop one hour before the start yields only the interval message.
            Assert.Equal(new[] { "Save state interval: The save state interval stop time cannot be before start time." },
                RestartMessages(model, true, TimeSpan.FromHours(2), TimeSpan.FromHours(1), TimeSpan.FromHours(1)));

            Assert.Equal(new[] { "Save state time step: The save state time step must be positive value" },
                RestartMessages(model, true, TimeSpan.FromHours(1), TimeSpan.FromHours(2), TimeSpan.Zero));

            // 15 minutes is no multiple of the model's 10-minute step.
            Assert.Equal(new[] { "Save state time step: The save state time step must be an integer multiple of the output time step" },
                RestartMessages(model, true, TimeSpan.FromHours(1), TimeSpan.FromHours(2), TimeSpan.FromMinutes(15)));
        }
    }
}
