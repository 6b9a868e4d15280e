/*
 * Sealed class with only a private constructor, so outside code cannot create instances.
 */
using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  internal sealed class ImapStrings {

    private ImapStrings() {
    }

	}

}
