/*
 * Extension that invokes a source's OnExperienceSourceChanged callback with the source itself, or
 * does nothing if unset.
 */
namespace Our
{
    public static class ExperienceSourceExtensions
    {
        public static void ExperienceSourceChanged(this IExperienceSource experienceSource)
        {
            if (experienceSource.OnExperienceSourceChanged != null)
            {
                experienceSource.OnExperienceSourceChanged(experienceSource);
            }
        }
    }
}
