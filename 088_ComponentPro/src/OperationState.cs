/// <summary>
/// Pairs an asynchronous operation with its handler. State returns the operation's user-supplied
/// state, or null when no operation is set.
/// </summary>
internal sealed class OperationState
{
   public OperationHandler Handler;
   public ComponentPro.AsyncOperation Operation;

   public object State
   {
      get
      {
         if (Operation != null)
            return Operation.UserSuppliedState;
         return null;
      }
   }

   public OperationState(ComponentPro.AsyncOperation operation)
   {
      Operation = operation;
   }
}
