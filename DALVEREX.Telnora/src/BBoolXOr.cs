namespace DALVEREX.Telnora {
/// <summary>
/// Boolean exclusive or: inside exactly one set.
/// </summary>
public class BBoolXOr : BBoolType {
	protected override bool Inside(bool in0, bool in1) {
		return in0 != in1;
	}
}
}
