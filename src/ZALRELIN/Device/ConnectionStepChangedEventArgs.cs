using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A step of a connect: its name (empty when the task gave none) and, for the steps that are
    /// not task steps, which one.
    /// </summary>
    public class ConnectionStepChangedEventArgs : EventArgs
    {
        public ConnectionStepChangedEventArgs(string name, ConnectionStep step)
        {
            Name = name;
            Step = step;
        }

        public string Name { get; private set; }

        public ConnectionStep Step { get; private set; }
    }
}
