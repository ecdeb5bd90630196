/// <summary>
/// Ten grades; the player info counts the first eight, O to D.
/// </summary>
public enum EGameGrade
{
	O,
	Y,
	X,
	S,
	A,
	B,
	C,
	D,
	E,
	F
}
