/*
 * Holds the callbacks for a popup's OK, yes and no buttons and its texts; the constructor sets the
 * callbacks to null and the choice text to empty.
 */
using System;

namespace SyvaNix.SomethingIO.UI
{
    public class PopupData
    {
        public Action okButtonAction;
        public Action yesButtonAction;
        public Action noButtonAction;
        public string choiceMessage;
        public string informationMessage;

        public PopupData()
        {
            okButtonAction = null;
            yesButtonAction = null;
            noButtonAction = null;
            choiceMessage = string.Empty;
        }
    }
}
