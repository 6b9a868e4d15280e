/*
 * Abstract base for a property that holds an id and a flag fixed at construction. Subclasses write
 * themselves through c_FOB and copy themselves through c_HBC.
 */
using ComponentPro;
using System.IO;

using ComponentPro.Word;

internal abstract class c_H8A : BinaryRecord
{
   private int _propertyId;
   private bool _isBlipId;

   internal int c_QZB { get { return _propertyId; } set { _propertyId = value; } }

   internal bool c_EM7 { get { return _isBlipId; } }

   internal c_H8A(int propertyId, bool isBlipId)
   {
      _propertyId = propertyId;
      _isBlipId = isBlipId;
   }

   internal abstract void c_FOB(Stream stream);

   internal abstract c_H8A c_HBC();
}
