// The namespace that EmailValidatorException.cs names in a using directive; no type of this unit lives in it.
namespace ComponentPro.IO
{
}
