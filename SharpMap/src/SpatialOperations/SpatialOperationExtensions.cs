/*
 * Finds an operation's input slots by name and either gives them a provider directly or links them
 * to another slot's output, marking the operation dirty when data is set.
 */
using System.Linq;
using ObraZo.Utils;
using SharpMap.Api;
using SharpMap.Api.SpatialOperations;
using SharpMap.Data.Providers;

namespace SharpMap.SpatialOperations
{
    public static class SpatialOperationExtensions
    {
        public static void SetInputData(this ISpatialOperation operation, string name, IFeatureProvider featureProvider,
            bool isProxy = false)
        {
            // First throws when no input has this name.
            var input = operation.Inputs.First((i => i.Name == name));
            // With isProxy the provider is wrapped in a FeatureProviderProxy instead of being
            // assigned itself; the assignment throws if the input is linked to a source.
            input.Provider = (isProxy) ? new FeatureProviderProxy() {Source = featureProvider} : featureProvider;

            // For the input named mask, every later property change of the provider marks the
            // whole operation dirty.
            if (name == "mask" && featureProvider is INotifyPropertyChange)
            {
                ((INotifyPropertyChange)featureProvider).PropertyChanged +=
                    ((s, e) =>
                         {
                             operation.SetDirty();
                         });
            }

            operation.SetDirty();
        }

        public static void LinkInput(this ISpatialOperation operation, string name, ISpatialOperationData outputOfOther)
        {
            // GetInput returns null for an unknown name, so this line then throws a
            // NullReferenceException.
            GetInput(operation, name).Source = outputOfOther;
        }

        public static ISpatialOperationData GetInput(this ISpatialOperation operation, string inputName)
        {
            return operation.Inputs.FirstOrDefault(i => i.Name == inputName);
        }
    }
}
