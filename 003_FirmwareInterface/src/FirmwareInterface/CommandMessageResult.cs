using System.Collections.Generic;

namespace FirmwareInterface
{
    /// <summary>
    /// The parameters of the Done message that completed a command.
    /// </summary>
    public class CommandMessageResult
    {
        private List<Parameter> parameters;

        public CommandMessageResult(List<Parameter> parameters)
        {
            this.parameters = parameters;
        }

        public List<Parameter> Parameters
        {
            get { return parameters; }
        }
    }
}
