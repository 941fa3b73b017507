/*
 * Gives the personalization service its own DBSettings type, adding nothing to the base settings.
 */
using GALREVAN.Framework.Common.Configs;

namespace GALREVAN.PersonalizationService.Business.Configs
{
    public class PersonalizationDbSettings : DBSettings
    {
        public PersonalizationDbSettings() : base()
        { }
    }
}
