/*
 * Checks a time-dependent model's save-state window and gathers every problem into one validation
 * report, without stopping at the first. When the model does not write restart files or no time
 * range is used, the report comes back with no issues. Otherwise start, stop and step are checked
 * for sign and order. They are then checked against the model's start time, stop time and time
 * step, with all second counts truncated to whole seconds.
 */
using System.Collections.Generic;
using ObraZo.Shell.Core.Properties;
using ObraZo.Utils.Validation;

namespace ObraZo.Shell.Core.Workflow.Restart
{
    /// <summary>
    /// Provides methods to validate restart time range settings.
    /// </summary>
    public static class RestartTimeRangeValidator
    {
        /// <summary>
        /// Validates the restart time range settings for the specified model.
        /// </summary>
        /// <param name="useTimeRange">Whether a specific time range is used.</param>
        /// <param name="start">The beginning of the save state range.</param>
        /// <param name="stop">The ending of the save state range.</param>
        /// <param name="step">The time step to use for selecting a state.</param>
        /// <param name="model">The model to validate with.</param>
        /// <returns>
        /// The validation report.
        /// </returns>
        public static ValidationReport ValidateRestartTimeRangeSettings(bool useTimeRange, System.DateTime start, System.DateTime stop, System.TimeSpan step, ITimeDependentModel model)
        {
            // Each failing check below adds to this list. One field can get more than one issue,
            // for example the start time from both the sign check and the alignment check.
            var issues = new List<ValidationIssue>();
            // return empty report if no validation needs to be done, or either no write restart is selected or specific time range is not utilized:
            if (!(model.WriteRestart && useTimeRange))
            {
                return new ValidationReport(Resources.RestartTimeRangeValidator_ValidateRestartTimeRangeSettings_Restart_time_range_settings, issues, null);
            }

            // Packs date and clock into digit-wise integers: 2000-03-15 13:45:30 gives 20000315
            // and 134530. Because of checked, any overflow throws OverflowException.
            int startInt = checked(start.Year*10000 + start.Month*100 + start.Day);
            int startClockInt = checked(start.Hour*10000 + start.Minute*100 + start.Second);
            int stopInt = checked(stop.Year*10000 + stop.Month*100 + stop.Day);
            int stopClockInt = checked(stop.Hour*10000 + stop.Minute*100 + stop.Second);

            if (startInt < 0 || startClockInt < 0)
            {
                issues.Add(new ValidationIssue(Resources.RestartTimeRangeValidator_ValidateRestartTimeRangeSettings_Save_state_start_time,
                                               ValidationSeverity.Error,
                                               Resources.RestartTimeRangeValidator_ValidateRestartTimeRangeSettings_Save_state_start_time_of_model_is_invalid_, null));
            }
            if (stopInt < 0 || stopClockInt < 0)
            {
                issues.Add(new ValidationIssue(Resources.RestartTimeRangeValidator_ValidateRestartTimeRangeSettings_Save_state_stop_time, 
                                               ValidationSeverity.Error, 
                                               Resources.RestartTimeRangeValidator_ValidateRestartTimeRangeSettings_Save_state_stop_time_of_model_is_invalid_, null));
            }

            // Zero and negative steps both fail. The stop-time check below divides by the step
            // only when the step is positive.
            if (step.TotalSeconds <= 0)
            {
                issues.Add(new ValidationIssue(Resources.RestartTimeRangeValidator_ValidateRestartTimeRangeSettings_Save_state_time_step, 
                                               ValidationSeverity.Error, 
                                               Resources.RestartTimeRangeValidator_ValidateRestartTimeRangeSettings_The_save_state_time_step_must_be_positive_value_, null));
            }

            // Equal start and stop pass this check.
            if (stop < start)
            {
                issues.Add(new ValidationIssue(Resources.RestartTimeRangeValidator_ValidateRestartTimeRangeSettings_Save_state_interval, 
                                               ValidationSeverity.Error, 
                                               Resources.RestartTimeRangeValidator_ValidateRestartTimeRangeSettings_The_save_state_interval_stop_time_cannot_be_before_start_time_, null));
            }

            // Both durations are truncated to whole seconds, so a fraction of a second is ignored
            // in the multiple checks. A value beyond the range of long throws OverflowException.
            var timestepSeconds = checked((long)model.TimeStep.TotalSeconds);
            var saveStateStepSeconds = checked((long)step.TotalSeconds);
            // Skipped when the model time step is zero or less. Example: a time step of 600 s with
            // a save-state step of 1800 s passes (1800 % 600 = 0), while 1000 s fails with
            // remainder 400.
            if (timestepSeconds > 0 && saveStateStepSeconds % timestepSeconds != 0)                
            {
                issues.Add(new ValidationIssue(Resources.RestartTimeRangeValidator_ValidateRestartTimeRangeSettings_Save_state_time_step, 
                                               ValidationSeverity.Error, 
                                               Resources.RestartTimeRangeValidator_ValidateRestartTimeRangeSettings_The_save_state_time_step_must_be_an_integer_multiple_of_the_output_time_step_, null));
            }

            // Start must not come before the model start and must lie a whole number of model time
            // steps after it. Example: model start 00:00, time step 600 s and start 01:05 give
            // 3900 s, remainder 300, so the check fails.
            if (start < model.StartTime || (timestepSeconds > 0 && checked((long)(start - model.StartTime).TotalSeconds) % timestepSeconds != 0))
            {
                issues.Add(new ValidationIssue(Resources.RestartTimeRangeValidator_ValidateRestartTimeRangeSettings_Save_state_start_time, 
                                               ValidationSeverity.Error,
                                               Resources.RestartTimeRangeValidator_ValidateRestartTimeRangeSettings_The_save_state_start_time_must_be_expressed_by_start_time_plus_an_positive_integer_multiple_of_the_time_step_and_before_stop_time_, null));
            }

            // Stop is measured from the model start, not from the save-state start, and must be a
            // whole number of save-state steps. Example: step 3600 s, model start 00:00 and stop
            // 05:00 give 18000 s, remainder 0, which passes unless stop lies after the model stop
            // time.
            if (stop > model.StopTime || (saveStateStepSeconds > 0 && checked((long)(stop - model.StartTime).TotalSeconds)% saveStateStepSeconds !=0))
            {
                issues.Add(new ValidationIssue(Resources.RestartTimeRangeValidator_ValidateRestartTimeRangeSettings_Save_state_stop_time, 
                                               ValidationSeverity.Error,
                                               Resources.RestartTimeRangeValidator_ValidateRestartTimeRangeSettings_The_save_state_stop_time_must_be_expressed_by_start_time_plus_an_positive_integer_multiple_of_the_save_state_time_step_and_not_after_stop_time_, null));
            }

            // Uses the same title as the early return and carries whatever issues were gathered.
            return new ValidationReport(Resources.RestartTimeRangeValidator_ValidateRestartTimeRangeSettings_Restart_time_range_settings, issues, null);
        }
    }
}
