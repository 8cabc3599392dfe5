/*
 * Checks a time-dependent model's calculation period, calculation time step and output time step
 * against each other and returns one error issue for each rule broken. All three spans are first
 * reduced to whole counts of a single unit chosen from Resolution, and every positivity and
 * multiple check then works on those counts. Derived classes can switch individual checks off
 * through the protected flags, which are all on after construction. Issues are produced lazily, so
 * nothing is checked until the result is enumerated.
 */
using System;
using System.Collections.Generic;
using ObraZo.Shell.Core.Properties;
using ObraZo.Utils.Validation;

namespace ObraZo.Shell.Core.Workflow
{
    /// <summary>
    /// Utility that supports standard validations of time settings of a model:
    ///     output time step:
    ///         * must be a multiple of calculation time step
    ///         * must be a multiple of resolution
    ///         * is a positive number
    ///     calculation time step:
    ///         * must be a multiple of resolution
    ///         * is a positive number
    /// </summary>
    public class ModelTimersValidator
    {
        /// <summary>
        /// Every check starts enabled and the resolution starts at one second, so plain instances
        /// apply all rules in whole seconds.
        /// </summary>
        public ModelTimersValidator()
        {
            CalculationTimeStepShouldBePositive = true;
            CalculationTimeShouldBeTimeStepMultiple = true;
            CalculationTimeShouldBeOutputTimeStepMultiple = true;
            OutputTimeStepShouldBePositive = true;
            OutputTimeStepShouldBeTimeStepMultiple = true;
            Resolution = new TimeSpan(0, 0, 0, 1);  // default resolution is second
        }

        /// <summary>
        /// Setters are protected and getters private, so derived classes can turn rules off but
        /// only this class reads them.
        /// </summary>
        protected bool CalculationTimeStepShouldBePositive { private get; set;}
        protected bool CalculationTimeShouldBeTimeStepMultiple { private get; set; }
        protected bool CalculationTimeShouldBeOutputTimeStepMultiple { private get; set; }
        protected bool OutputTimeStepShouldBePositive { private get; set; }
        protected bool OutputTimeStepShouldBeTimeStepMultiple { private get; set; }
        /// <summary>
        /// Only the unit chosen from this value matters, not its exact size: 1 second and 59
        /// seconds both make all spans count in whole seconds.
        /// </summary>
        public TimeSpan Resolution { private get; set; }

        /// <summary>
        /// Converts a time span to a number using the indicated resolution.
        /// The resolution is chosen based on a having the number of time units as 0.
        /// E.g. 0 hours - use minutes 
        /// </summary>
        /// <param name="timeSpan">TimeSpan to convert</param>
        /// <returns>Number of time units</returns>
        private long ConvertWithResolution(TimeSpan timeSpan)
        {
            // Picks the largest unit of which Resolution holds at least one whole piece, and
            // counts the span in that unit, dropping any fraction. For a 90-minute resolution
            // TotalHours is 1.5, cast to 1, so hours are used and a 150-minute span becomes 2. For
            // the default 1-second resolution the hour and minute casts give 0, so seconds are
            // used.
            if (checked((long)Resolution.TotalHours) > 0)
            {
                return checked((long)timeSpan.TotalHours);
            }
            if (checked((long)Resolution.TotalMinutes) > 0)
            {
                return checked((long)timeSpan.TotalMinutes);
            }
            if (checked((long)Resolution.TotalSeconds) > 0)
            {
                return checked((long)timeSpan.TotalSeconds);
            }
            if (checked((long)Resolution.TotalMilliseconds) > 0)
            {
                return checked((long)timeSpan.TotalMilliseconds);
            }
            // Reached only when Resolution is under one millisecond, so raw ticks are compared.
            return timeSpan.Ticks;
        }

        /// <summary>
        /// Validates the model calculation time, calculation time step and output time step.
        /// </summary>
        public virtual IEnumerable<ValidationIssue> ValidateModelTimers(ITimeDependentModel model, TimeSpan outputTimeStep, object viewData = null)
        {
            // A non-positive period is reported but checking goes on, so the later rules still run
            // on a zero or negative count.
            if (model.StopTime <= model.StartTime)
            {
                yield return new ValidationIssue(Resources.ModelTimersValidator_ValidateModelTimers_Calculation_period, ValidationSeverity.Error,
                    Resources.ModelTimersValidator_ValidateModelTimers_The_calculation_period_must_be_positive_, viewData);
            }

            // Parts below the chosen unit are dropped here, so a 1.5-second step counts as 1 under
            // the default resolution.
            var calculationTotalSeconds = ConvertWithResolution(model.StopTime - model.StartTime);
            var calculationTimeStepSeconds = ConvertWithResolution(model.TimeStep);
            var outputTimeStepSeconds = ConvertWithResolution(outputTimeStep);

            #region Error checks

            if (CalculationTimeStepShouldBePositive && calculationTimeStepSeconds <= 0)
            {
                yield return new ValidationIssue(Resources.ModelTimersValidator_ValidateModelTimers_Time_step, ValidationSeverity.Error,
                    Resources.ModelTimersValidator_ValidateModelTimers_The_calculation_time_step_must_be_positive_, viewData);
            }

            if (OutputTimeStepShouldBePositive && outputTimeStepSeconds == 0)
            {
                yield return new ValidationIssue(Resources.ModelTimersValidator_ValidateModelTimers_Output_time_step, ValidationSeverity.Error,
                    Resources.ModelTimersValidator_ValidateModelTimers_The_output_time_step_must_be_positive_, viewData);
            }

            // The positive-step guard keeps the modulo from dividing by zero. Example in seconds:
            // a 3600 period with a 420 step leaves 240, so an error is raised.
            if (CalculationTimeShouldBeTimeStepMultiple && calculationTimeStepSeconds > 0 && calculationTotalSeconds % calculationTimeStepSeconds != 0)
            {
                yield return new ValidationIssue(Resources.ModelTimersValidator_ValidateModelTimers_Calculation_period, ValidationSeverity.Error,
                    Resources.ModelTimersValidator_ValidateModelTimers_The_calculation_period_should_be_a_multiple_of_the_calculation_time_step_, viewData);
            }

            // Only checked when the output step count is above zero, for the same divide-by-zero
            // reason.
            if (CalculationTimeShouldBeOutputTimeStepMultiple && outputTimeStepSeconds > 0 && calculationTotalSeconds % outputTimeStepSeconds != 0)
            {
                yield return new ValidationIssue(Resources.ModelTimersValidator_ValidateModelTimers_Calculation_period, ValidationSeverity.Error,
                    Resources.ModelTimersValidator_ValidateModelTimers_The_calculation_period_should_be_a_multiple_of_the_output_time_step_, viewData);
            }

            // An output step shorter than the calculation step always fails, even when the
            // calculation step is zero or negative. With a 60-second calculation step, 30 fails by
            // size, 90 fails by remainder and 120 passes.
            if (OutputTimeStepShouldBeTimeStepMultiple && 
                (outputTimeStepSeconds < calculationTimeStepSeconds || (calculationTimeStepSeconds > 0 && (outputTimeStepSeconds % calculationTimeStepSeconds != 0))))
            {
                yield return new ValidationIssue(Resources.ModelTimersValidator_ValidateModelTimers_Output_time_step, ValidationSeverity.Error,
                    Resources.ModelTimersValidator_ValidateModelTimers_The_output_time_step_should_be_a_multiple_of_the_calculation_time_step_, viewData);
            }

            #endregion
        }
    }
}
