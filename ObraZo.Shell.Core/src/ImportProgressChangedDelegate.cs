/*
 * Callback through which an import reports its current step's name, its number and the total
 * steps.
 */
namespace ObraZo.Shell.Core
{
    public delegate void ImportProgressChangedDelegate(string currentStepName, int currentStep, int totalSteps);
}
