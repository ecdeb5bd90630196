/// <summary>
/// Builds, parses, serializes, merges and checks save objects of type S, and reports a version
/// code.
/// </summary>
public interface CSaveFactory<S>
	where S:CSaveDataBase
{
	int VersionCode { get;}

	S Create ();

	S FromString (string xml);

	string toString (S obj);
	
	S Merge(CSaveDataBase a, CSaveDataBase b);

	S toSaveClass (CSaveDataBase a);

	S SaveCheck (S sd);
}
