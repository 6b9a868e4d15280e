/*
 * Mutable record of a member's kind, name and argument list; Name and Arguments stay null until
 * their setters assign them.
 */
using System.Collections;

internal class MemberReference
{
	private MemberKind _kind;
	private string _name;
	private ArrayList _arguments;

	public MemberKind Kind {
		get {return _kind;}
		set {_kind = value;}
	}
	
	public string Name {
		get {return _name;}
		set {_name = value;}
	}

	public ArrayList Arguments {
		get {return _arguments;}
		set {_arguments = value;}
	}
}
