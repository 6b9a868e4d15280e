/*
 * Listing states as integers, from None at zero through Completed, plus Failed.
 */
namespace ComponentPro.Net.Mail {
    internal enum ListingState : int {
        
        None = 0,
        
        Started = 1,
        
        InProgress = 2,
        
        Completed = 3,
        
        Failed = 4,
    }
}
