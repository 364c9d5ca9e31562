using System.Collections.ObjectModel;

namespace MobileUI
{
    /// <summary>
    /// The buttons of which one at most is checked.
    /// </summary>
    public class FluidRadioGroup
    {
        private readonly ButtonCollection buttons;

        public FluidRadioGroup()
        {
            buttons = new ButtonCollection(this);
        }

        /// <summary>
        /// Adding a button here also sets its Group.
        /// </summary>
        public Collection<FluidRadioButton> Buttons
        {
            get { return buttons; }
        }

        /// <summary>
        /// Checks the button whose Value equals the given one and unchecks the rest, raising no
        /// Click; a value no button carries leaves all unchecked.
        /// </summary>
        public object Value
        {
            get
            {
                foreach (FluidRadioButton b in buttons)
                {
                    if (b.IsChecked)
                        return b.Value;
                }
                return null;
            }
            set
            {
                foreach (FluidRadioButton b in buttons)
                    b.SetChecked(object.Equals(b.Value, value));
            }
        }

        internal void UncheckOthers(FluidRadioButton checkedButton)
        {
            foreach (FluidRadioButton b in buttons)
            {
                if (b != checkedButton)
                    b.SetChecked(false);
            }
        }

        private class ButtonCollection : Collection<FluidRadioButton>
        {
            private readonly FluidRadioGroup owner;

            public ButtonCollection(FluidRadioGroup owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, FluidRadioButton item)
            {
                if (Contains(item))
                    return;
                if (item.Group != null && item.Group != owner)
                    item.Group.Buttons.Remove(item);
                base.InsertItem(index, item);
                item.SetGroup(owner);
            }

            protected override void RemoveItem(int index)
            {
                FluidRadioButton item = this[index];
                base.RemoveItem(index);
                if (item.Group == owner)
                    item.SetGroup(null);
            }
        }
    }
}
