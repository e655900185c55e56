/*
 * Turns a JSON string into the matching content view model: the entity type selects which model
 * type Newtonsoft.Json deserializes and which view model wraps it. Types without a case give null,
 * so callers must check the result.
 */
using ObvoRio.ViewModels;
using OMTypes;
using ObvoRio.Infrastructure;
using Taltevo.CommonTypes;
using Utilities;
using Newtonsoft.Json;
using Types;
using ViewModels;

namespace QRModels.ViewModels
{
    public class EntityVMFactory
    {
        public IContent CreateFromJson(string json, EntityType eType)
        {
            switch (eType)
            {
                case EntityType.OM: return new OMInfoViewModel(JsonConvert.DeserializeObject<OMInfo>(json));
                case EntityType.CaseLaw: return new CaseLawInfoViewModel(JsonConvert.DeserializeObject<CaseLawItemDetail>(json));
                case EntityType.ReadersForum: return new ForumInfoViewModel(JsonConvert.DeserializeObject<ForumItemDetail>(json));
                case EntityType.Rule: return new RuleInfoViewModel(JsonConvert.DeserializeObject<RuleInfo>(json));
                default: return null;
            }
        }
    }
}
