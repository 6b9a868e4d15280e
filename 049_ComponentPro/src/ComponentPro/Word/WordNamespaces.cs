// A namespace that 049's files name in their using directives; the classes they use from it are declared elsewhere
// or not built. Declaring it lets those files compile unchanged.
namespace ComponentPro.DocCommon { }
