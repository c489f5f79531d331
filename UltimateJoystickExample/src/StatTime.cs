/// <summary>
/// Times of the day in the animals game, in the order of AnimalsManager.DayStats, and last the
/// state that a success or a failure sets.
/// </summary>
public enum StatTime
{
    Morning,
    SchoolLessons,
    SleepDining,
    Homework,
    Evening,
    Sleep,
    Reaction
}
