namespace PSN
{
	internal static class OpParameters
	{
		// cachestatus	bsize bmax msize mmax csize cmax blimit	- memory parameters.
		internal static void cachestatus(ExecutionContext ps)
		{
			// All seven values are reported as zero, in operator order.
			ps.PushOp(new TInt(0));		// bsize
			ps.PushOp(new TInt(0));		// bmax
			ps.PushOp(new TInt(0));		// msize
			ps.PushOp(new TInt(0));		// mmax
			ps.PushOp(new TInt(0));		// csize
			ps.PushOp(new TInt(0));		// cmax
			ps.PushOp(new TInt(0));		// blimit
		}

		// setcachelimit	blimit	-
		internal static void setcachelimit(ExecutionContext ps)
		{
			// ReadInt rejects a non-integer operand before it is popped. The limit itself is not
			// kept.
			ps.ReadInt(-1);
			ps.PopOp(1);
		}
		
		internal static void Register (Interpreter i)
		{
			i.RegisterSystemOp("cachestatus", new OperandDelegate(cachestatus));
			i.RegisterSystemOp("setcachelimit", new OperandDelegate(setcachelimit));
		}
	}
}
