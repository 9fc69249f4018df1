namespace DALVEREX.Telnora {
/// <summary>
/// Boolean intersection: inside both sets.
/// </summary>
public class BBoolIntersect : BBoolType {
	protected override bool Inside(bool in0, bool in1) {
		return in0 && in1;
	}
}
}
