/*
 * Signature every operation started by AsyncHelper runs; its return value becomes the result.
 */
namespace ComponentPro {
	using System.ComponentModel;

	internal delegate object AsyncMethod(object owner, AsyncOperation asyncOperation, int methodId, params object[] args);
}
