/*
 * Holds a fixed header token text. ToString returns it, and Length gives its character count,
 * which subclasses may override. Atom is a subclass that adds no behavior.
 */
namespace ComponentPro.Net.Mail.Headers
{
    internal abstract class Word
    {
        private readonly string _contents;

        protected Word (string contents)
        {
            _contents = contents;
        }

        public override string ToString ()
        {
            return _contents;
        }

        #region Properties

        public virtual int Length
        {
            get { return _contents.Length; }
        }

        #endregion
    }

    internal class Atom : Word
    {
        public Atom (string contents) : base (contents)
        {
        }
    }
}
