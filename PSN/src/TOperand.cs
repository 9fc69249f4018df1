/*
 * Defines the Quit exception that ends parsing, which the tokenizer raises on a %%EOF comment, and
 * TOperand, a built-in operator pairing a name with a delegate. Operators are created executable,
 * so executing one calls its delegate on the execution context.
 */
using System;

namespace PSN
{
    /// <summary>
    /// Thrown when an exiting condition occurs in the PostScript
    /// parser, eg. if EOF is seen.
    /// </summary>
    public class Quit : Exception
    {
        public Quit(string msg) : base(msg) { }
    }
  
    public class TOperand : TAny
    {
        public TOperand(string name, OperandDelegate callback)
        {
            this.callback = callback;
            this.name = name;
            Literal = false;
        }

        public override void Exec(ExecutionContext ps)
        {
            if (Literal)
            {
                ps.PushOp(this);
            }
            else
            {
                callback(ps);
            }
        }

        public override object Clone()
        {
            return new TOperand(name, callback);
        }

        public override string CVSString()
        {
            return name;
        }

        public override string TypeString
        {
            get { return "operatortype"; }
        }

        private OperandDelegate callback = null;
        private string name = null;

        public override string ToString()
        {
            // The printed form wraps the name in dashes, so the bind operator shows as -bind-,
            // while CVSString gives the bare name.
            return "-"+name+"-";
        }
        
    }
}
