/*
 * Wraps a WiX BootstrapperApplication so view models can read and write the bundle's string
 * variables through its Engine, logging each access at Verbose level. Reads and writes catch any
 * exception, log it at Error level and carry on, so a failing engine call never reaches the
 * caller.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace LANTARIACustomBootStrapper.ViewModels
{
    /// <summary>
    /// Provide infrastructure for all the view models
    /// </summary>
    public class BootStrapperViewModelBase : LANTARIAControls.ViewModels.ViewModelBase
    {
        /// <summary>
        /// Engine handle shared by every derived view model; assigned once in the constructor and
        /// exposed read-only through Bootstrapper.
        /// </summary>
        private readonly BootstrapperApplication _bootstrapper;

        public BootStrapperViewModelBase(BootstrapperApplication bootstrapper)
        {
            _bootstrapper  = bootstrapper;
        }

        public BootstrapperApplication Bootstrapper => _bootstrapper;

        /// <summary>
        /// Returns the variable's value, or an empty string when the lookup throws, so an empty
        /// result can mean either an empty variable or a failed read.
        /// </summary>
        public string ReadVariableFromBundle(string variableName)
        {
            var variableValue = string.Empty;
            try
            {
                var message = $"Getting variable '{variableName}' from the bundle.";
                _bootstrapper.Engine.Log(LogLevel.Verbose, message);
                variableValue = _bootstrapper.Engine.StringVariables[variableName];
                return variableValue;
            }
            catch (Exception ex)
            {
                var message = $"The variable '{variableName}' does not exist in the bundle.\n{ex.Message}";
                _bootstrapper.Engine.Log(LogLevel.Error, message);
            }
            return variableValue;
        }

        /// <summary>
        /// Failures are logged and swallowed, so the caller gets no signal that the write did not
        /// happen.
        /// </summary>
        public void WriteVariableToBundle(string variableName, string variableValue)
        {
            try
            {
                var message = $"Writing variable '{variableName}' with the value '{variableValue}' to the bundle.";
                _bootstrapper.Engine.Log(LogLevel.Verbose, message);
                _bootstrapper.Engine.StringVariables[variableName] = variableValue;
            }
            catch (Exception ex)
            {
                var message = $"Error writing variable '" + variableName + "' with the value " + variableValue +
                              " to bundle.\n" + ex.Message;
                _bootstrapper.Engine.Log(LogLevel.Error, message);
            }
        }
    }
}
