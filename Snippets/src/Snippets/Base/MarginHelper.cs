/*
 * Provides margins for controls placed next to text boxes and combo boxes. The text box top offset
 * depends on the current window mode.
 */
using System.Windows;

namespace Snippets.Base
{
    public static class MarginHelper
    {
        public static Thickness AttachedToTextBox
        {
            get
            {
                // Docked and contextual modes give a top offset of 2; every other mode, including
                // none of the four, keeps 3. For example, docked mode yields Thickness(0, 2, 2,
                // 0).
                double paddingTextBoxHack = 3d;
                
                if (WindowMode.IsDockedMode())
                    paddingTextBoxHack = 2d;

                else if (WindowMode.IsDroppedMode())
                    paddingTextBoxHack = 3d;

                else if (WindowMode.IsFloatingMode())
                    paddingTextBoxHack = 3d;
                
                else if (WindowMode.IsContextualMode())
                    paddingTextBoxHack = 2d;

                return new Thickness(0, paddingTextBoxHack, 2, 0);
            }
        }
        
        public static Thickness AttachedToComboBox
        {
            get
            {
                return new Thickness(0, 3, 2, 0);
            }
        }
    }
}
