/*
 * Subclasses of standard Web Forms controls that add no members, so each behaves as its base
 * control.
 */
using System.Web.UI.WebControls;

namespace FTWebControl
{
    public class FTWebLiteral : Literal { }
    public class FTWebButton : Button { }
    public class FTWebRequiredFieldValidator : RequiredFieldValidator { }
    public class FTWebRegularExpressionValidator : RegularExpressionValidator { }
}
