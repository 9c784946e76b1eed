/*
 * Declares two enums with explicit integer values; in each, the member with value 0 is the type's
 * default.
 */
namespace Braledor.Services.AdvancedRetrieve.DTOs
{
    public enum DetailLevel
    {
        DescriptiveDetail = 0,
        FullDetail = 1,
        UserDefined = 2
    }

    public enum ProjectWarningType
    {
        None = 0,
        DataOutOfDate = 1,
        NoDataAvailable = 2,
        DataUnderReview = 3
    }
}
