/*
 * Declares delegate types for engine-invoked methods and text output callbacks.
 */
using System.Windows.Forms;

namespace DORROTRA.ILISP
{
    public delegate object LispSharpDelegate(DORROTRA.ILISP.LispEngine L, DORROTRA.ILISP.Cons args);  // Lisp/ILisp method interface
    public delegate void LispTextOutDelegate(string txt); 
}
