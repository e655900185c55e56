/*
 * Decides whether a feature rule is enabled for a subject. It picks the subscription's access
 * detail for the entity and rule, then lets a matching per-subject entry, when there is one,
 * override it.
 */
using QRModels.ViewModels;
using QRTypes;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.Linq;
using static ObvoRio.ViewModels.QR;

namespace QRModels.Infrastructure
{
  public class FeatureAccessManager
  {
    public FeatureAccessManager()
    {
    }

    public bool HasAccess(SubjectInfoViewModel subject, OMTypes.EntityType entity, OMTypes.RuleType rType)
    {
      _ = SubscriptionManager.Instance.AccessControl;

      FeatureAccessDetail feature = null;

      // Both flags require the entity to be Content, so every Content rule uses ActsAccess, and
      // only other entities go through GetContentAccessDetail.
      bool isW13 = entity == OMTypes.EntityType.Content && rType == OMTypes.RuleType.Content_Write_W13;
      bool isR14 = entity == OMTypes.EntityType.Content && rType != OMTypes.RuleType.Content_Write_W13;

      if (isW13)
      {
        feature = SubscriptionManager.Instance.ActsAccess;
      }
      else if (isR14)
      {
        feature = SubscriptionManager.Instance.ActsAccess;
      }
      else
      {
        feature = SubscriptionManager.Instance.GetContentAccessDetail(entity, rType);
      }

      if(feature == null)
      {
        return false;
      }

      if (feature.Subjects?.Any(s=>s.ID == subject.Model.ID) == true)
      {
        Instance.Logger.Info($"CheckAccess - Subject ID {subject.Model.ID} - reassigning access");
        // Single throws if the list holds more than one entry with this subject ID.
        feature = feature.Subjects.Single(s => s.ID == subject.Model.ID).Access;
      }

      return feature.IsEnabled;
    }
  }
}
