// Stand-in for the host's function manager (DD.FM): message boxes print to the console; enabled functions and
// function states are kept.
using System;
using System.Collections.Generic;

namespace DD.FM
{
    /// <summary>
    /// Icon of a message box.
    /// </summary>
    public enum MsgIco
    {
        /// <summary>Information.</summary>
        Information,

        /// <summary>Warning.</summary>
        Exclamation
    }

    /// <summary>
    /// Style of a message box.
    /// </summary>
    public enum MsgStyle
    {
        /// <summary>Modal.</summary>
        modal
    }

    /// <summary>
    /// Buttons of a message box.
    /// </summary>
    public enum MsgBt
    {
        /// <summary>OK.</summary>
        Ok
    }

    /// <summary>
    /// Configuration of a message box.
    /// </summary>
    public class MsgConf
    {
        /// <summary>
        /// Creates the configuration.
        /// </summary>
        public MsgConf(MsgIco icon, MsgStyle style, MsgBt buttons, string title)
        {
            Icon = icon;
            Title = title;
        }

        /// <summary>
        /// Icon.
        /// </summary>
        public MsgIco Icon { get; }

        /// <summary>
        /// Title.
        /// </summary>
        public string Title { get; }
    }
}

namespace DD.FM.Architecture
{
    /// <summary>
    /// Functions of a device and its message boxes.
    /// </summary>
    public interface IFunctionsProvider
    {
        /// <summary>
        /// Shows a message box.
        /// </summary>
        void DisplayMessageDialogBox(MsgConf configuration, List<string> message);

        /// <summary>
        /// Enables functions.
        /// </summary>
        void EnableFunctions(string[] functionIds);

        /// <summary>
        /// Disables functions.
        /// </summary>
        void DisableFunctions(string[] functionIds);

        /// <summary>
        /// Sets a state of a function.
        /// </summary>
        void ChangeFunctionState(string group, string functionId, string state, string value);
    }

    /// <summary>
    /// A function manager.
    /// </summary>
    public class FunctionsManagerBrick : IFunctionsProvider
    {
        /// <summary>
        /// Titles of the message boxes shown, in order.
        /// </summary>
        public List<string> ShownTitles { get; } = new List<string>();

        /// <summary>
        /// Disabled functions.
        /// </summary>
        public HashSet<string> DisabledFunctions { get; } = new HashSet<string>();

        /// <summary>
        /// Function states by "group/function/state".
        /// </summary>
        public Dictionary<string, string> FunctionStates { get; } = new Dictionary<string, string>();

        /// <inheritdoc/>
        public void DisplayMessageDialogBox(MsgConf configuration, List<string> message)
        {
            ShownTitles.Add(configuration.Title);
            Console.WriteLine("[{0}] {1}: {2}", configuration.Icon, configuration.Title, string.Join(" ", message));
        }

        /// <inheritdoc/>
        public void EnableFunctions(string[] functionIds)
        {
            DisabledFunctions.ExceptWith(functionIds);
        }

        /// <inheritdoc/>
        public void DisableFunctions(string[] functionIds)
        {
            DisabledFunctions.UnionWith(functionIds);
        }

        /// <inheritdoc/>
        public void ChangeFunctionState(string group, string functionId, string state, string value)
        {
            FunctionStates[group + "/" + functionId + "/" + state] = value;
        }
    }
}
