namespace DALVEREX.Telnora {
/// <summary>
/// Boolean union: inside either set.
/// </summary>
public class BBoolUnion : BBoolType {
	protected override bool Inside(bool in0, bool in1) {
		return in0 || in1;
	}
}
}
