/*
 * Implements the PostScript control operators. Each reads its operands, pops them, then runs
 * procedures directly through Exec. Loops end through exceptions: exit throws ExitException, which
 * for, repeat, loop and forall catch by shrinking the execution stack back to the depth recorded
 * before the loop. stop throws a Stop that stopped catches and turns into a boolean. Register
 * binds each operator name to its delegate.
 */
using System;
using System.Collections;

namespace PSN
{
	public static class OpControl
	{
		public static void ifelse(ExecutionContext ps)
		{
			// All operands are read before anything is popped, so a failed read happens before the
			// stack changes.
			TBool cond = TBool.Cast(ps.PeekOp(-3));
			TArray if_true = ps.ReadProcedure(-2);
			TArray if_false = ps.ReadProcedure(-1);
			ps.PopOp(3);
			if(cond.Value)
				if_true.Exec(ps);
			else
				if_false.Exec(ps);
		}

		public static void _if(ExecutionContext ps)
		{
			TBool cond = TBool.Cast(ps.PeekOp(-2));
			TArray if_true = TArray.Cast(ps.PeekOp(-1));
			ps.PopOp(2);
			if(cond.Value)
				if_true.Exec(ps);
		}

		public static void _for(ExecutionContext ps)
		{
			TNumber i = TNumber.Cast(ps.PeekOp(-4));
			TNumber increment = TNumber.Cast(ps.PeekOp(-3));
			TNumber limit = TNumber.Cast(ps.PeekOp(-2));
			TArray body = ps.ReadProcedure(-1);
			ps.PopOp(4);
			// Execution-stack depth to restore when exit unwinds out of the body.
			int mark = ps.ExecStack.Count;
			try
			{
				// The integer path is taken only when both start and increment are TInt, and the
				// limit is then read with IntValue. Otherwise all three are treated as reals and
				// the body receives TReal values.
				if(i is TInt && increment is TInt)
				{
					int ii = i.IntValue;
					int ii_increment = increment.IntValue;
					int ii_limit = limit.IntValue;
					// A zero step would loop forever, so it is rejected as a stackoverflow error.
					if(ii_increment == 0)
						throw new Stop(PostScriptError.stackoverflow, "for => zero increment");
					// Only one of the two loops can run, chosen by the sign of the increment.
					// Example: 1 2 6 pushes 1, 3, 5 and stops at 7; 6 -2 1 pushes 6, 4, 2.
					while(ii<=ii_limit && ii_increment>0)
					{
						ps.PushOp(new TInt(ii));
						body.Exec(ps);
						ii+=ii_increment;
					}
					while(ii>=ii_limit && ii_increment<0)
					{
						ps.PushOp(new TInt(ii));
						body.Exec(ps);
						ii+=ii_increment;
					}
				}
				else
				{
					double ri = i.RealValue;
					double ri_increment = increment.RealValue;
					double ri_limit = limit.RealValue;
					// For reals, increments smaller in magnitude than 0.000001 count as zero.
					if(Math.Abs(ri_increment) < 0.000001)
						throw new Stop(PostScriptError.stackoverflow, "for => zero increment");
					while(ri<=ri_limit && ri_increment>0)
					{
						ps.PushOp(new TReal(ri));
						body.Exec(ps);
						ri+=ri_increment;
					}
					while(ri>=ri_limit && ri_increment<0)
					{
						ps.PushOp(new TReal(ri));
						body.Exec(ps);
						ri+=ri_increment;
					}
				}
			}
			catch (Exception e)
			{
				// Only exit is absorbed here; any other exception, including Stop, passes to an
				// outer handler such as stopped.
				if(e is ExitException)
				{
					ps.ShrinkExecStack(mark);
				}
				else
				{
					throw e;
				}
			}
		}

		public static void repeat(ExecutionContext ps)
		{
			int count = ps.ReadInt(-2);
			TArray body = ps.ReadProcedure(-1);
			ps.PopOp(2);
			if(count < 0)
				throw new Stop(PostScriptError.rangecheck, "repeat => negative number of repeats");
			int mark = ps.ExecStack.Count;
			try
			{
				// A count of zero runs the body no times.
				for(int i=count ; i>0 ; i--)
				{
					body.Exec(ps);
				}
			}
			catch (Exception e)
			{
				if(e is ExitException)
				{
					ps.ShrinkExecStack(mark);
				}
				else
				{
					throw e;
				}
			}
		}

		internal static void stop(ExecutionContext ps)
		{
			throw new Stop(PostScriptError.stopped, "stopped");
		}

		internal static void stopped(ExecutionContext ps)
		{
			// The operand may be any object, not only a procedure. It is popped before execution,
			// so the executed code sees the stack without it.
			TAny o = ps.PeekOp(-1);
			int mark = ps.ExecStack.Count;
			bool result = false;
			ps.PopOp(1);
			try
			{
				o.Exec(ps);
			}
			catch(Exception e)
			{
				// Any Stop is caught, not only the one from the stop operator, so other Stop
				// errors also yield true. An exit reaching this level becomes invalidexit instead
				// of ending a loop outside the stopped context.
				if( e is Stop)
				{
					ps.ShrinkExecStack(mark);
					result = true;
				}
				else if (e is ExitException)
				{
					throw new Stop(PostScriptError.invalidexit, "exit => cant get out of a stop context");
				}
				else
				{
					throw e;
				}
			}
			ps.PushOp(new TBool(result));
		}

		internal static void exit(ExecutionContext ps)
		{
			throw new ExitException("exit");
		}

		internal static void loop(ExecutionContext ps)
		{
			TArray proc = TArray.Cast(ps.PeekOp(-1));
			if(proc.Literal)
				throw new Stop(PostScriptError.invalidaccess, "loop => operand must be procedure");
			ps.PopOp(1);
			int mark = ps.ExecStack.Count;
			try
			{
				while(true)
				{
					proc.Exec(ps);
				}
			}
			catch (Exception e)
			{
				if(e is ExitException)
				{
					ps.ShrinkExecStack(mark);
				}
				else
				{
					throw e;
				}
			}
		}

		internal static void forall(ExecutionContext ps)
		{
			TAny o = ps.PeekOp(-2);
			TArray proc = TArray.Cast(ps.PeekOp(-1));
			if(proc.Literal)
				throw new Stop(PostScriptError.invalidaccess, "forall => second operand has to be a procedure");
			ps.PopOp(2);
			int mark = ps.ExecStack.Count;
			try
			{
				if(o is TString)
				{
					TString o2 = o as TString;
					int len = o2.Length;
					for(int i=0 ; i<len ; i++)
					{
						// String elements are pushed as integers; array elements are pushed as
						// they are.
						ps.PushOp(new TInt(o2.Get(i)));
						proc.Exec(ps);
					}
				}
				else if(o is TArray)
				{
					TArray o2 = o as TArray;
					int len = o2.Length;
					for(int i=0 ; i<len ; i++)
					{
						ps.PushOp(o2.Get(i) as TAny);
						proc.Exec(ps);
					}
				}
				else if (o is TDict)
				{
					// Keys and values are copied into lists before the procedure runs, so it can
					// change the dictionary without breaking the walk; a Hashtable enumerator
					// throws if its table changes mid-enumeration. Each step pushes a key, then
					// its value.
					Hashtable h = (o as TDict).Hashtable;
					ArrayList key = new ArrayList();
					ArrayList val = new ArrayList();
					foreach (DictionaryEntry de in h)
					{
						key.Add(de.Key);
						val.Add(de.Value);
					}
					int len = key.Count;
					for(int i=0 ; i<len ; i++)
					{
						ps.PushOp(key[i] as TAny);
						ps.PushOp(val[i] as TAny);
						proc.Exec(ps);
					}
				}
				else
				{
					throw new Stop(PostScriptError.typecheck, "forall => invalid first operand must be array dict or string");
				}
			}
			catch (Exception e)
			{
				if(e is ExitException)
				{
					ps.ShrinkExecStack(mark);
				}
				else
				{
					throw e;
				}
			}
		}

		internal static void exec(ExecutionContext ps)
		{
			TAny proc = ps.PeekOp(-1);
			ps.PopOp(1);
			proc.Exec(ps);
		}

		internal static void countexecstack(ExecutionContext ps)
		{
			ps.PushOp(new TInt(ps.ExecStack.Count));
		}

		internal static void execstack(ExecutionContext ps)
		{
			TArray array = TArray.Cast(ps.PeekOp(-1));
			int realsize = ps.ExecStack.Count;
			// The array must hold the whole execution stack. It is filled from index 0 and
			// replaced on the stack by a subarray of exactly that many elements.
			if(array.Length < realsize)
				throw new Stop(PostScriptError.rangecheck, "execstack => array is to short");
			for(int i=0 ; i<realsize ; i++)
			{
				array.Put(i, ps.ExecStack[i]);
			}
			ps.PopOp(1);
			ps.PushOp(array.SubArray(0, realsize));
		}

		internal static void quit(ExecutionContext ps)
		{
			throw new Quit("stopped by quit");
		}

		internal static void start(ExecutionContext ps)
		{
		}

		public static void Register(Interpreter i)
		{
			i.RegisterSystemOp("ifelse",		new OperandDelegate(ifelse));
			i.RegisterSystemOp("if",			new OperandDelegate(_if));
			i.RegisterSystemOp("for",			new OperandDelegate(_for));
			i.RegisterSystemOp("repeat",		new OperandDelegate(repeat));
			i.RegisterSystemOp("stop",			new OperandDelegate(stop));
			i.RegisterSystemOp("stopped",		new OperandDelegate(stopped));
			i.RegisterSystemOp("loop",			new OperandDelegate(loop));
			i.RegisterSystemOp("exit",			new OperandDelegate(exit));
			i.RegisterSystemOp("forall",		new OperandDelegate(forall));
			i.RegisterSystemOp("exec",			new OperandDelegate(exec));
			i.RegisterSystemOp("countexecstack",new OperandDelegate(countexecstack));
			i.RegisterSystemOp("execstack",		new OperandDelegate(execstack));
			i.RegisterSystemOp("quit",			new OperandDelegate(quit));
			i.RegisterSystemOp("start",			new OperandDelegate(start));
		}
	}
}
