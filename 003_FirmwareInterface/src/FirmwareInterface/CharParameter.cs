/*
 * Wraps one character as a message parameter. Parameter.ToString writes it as 'c' followed by the
 * character, so 'Y' goes on the wire as "cY".
 */
namespace FirmwareInterface
{
    public class CharParameter : Parameter
    {
        private char character;

        public CharParameter(char character)
        {
            this.character = character;
        }

        public char Character
        {
            get { return character; }
        }

        public override char TypeMarker
        {
            get { return 'c'; }
        }

        protected override string ValueText
        {
            get { return character.ToString(); }
        }
    }
}
