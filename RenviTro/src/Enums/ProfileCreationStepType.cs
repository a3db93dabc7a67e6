/*
 * Numbers the profile creation steps from zero, type of work through preferred start date.
 */
namespace RenviTro.Enums
{
    public enum ProfileCreationStepType
    {
        TypeOfWork = 0,
        ClassAndArea = 1,
        PreferredLocation = 2,
        PreferredShift = 3,
        PreferredStartDate = 4
    }
}
