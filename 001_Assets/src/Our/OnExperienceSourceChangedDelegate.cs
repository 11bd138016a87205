/*
 * Callback passed the experience source that changed, for listeners to reread.
 */
namespace Our {
    public delegate void OnExperienceSourceChangedDelegate ( IExperienceSource experienceSource );
}
