/*
 * Adds no members to SearchCriteriaBase. It is the base of the keyword-driven search criteria.
 */
using System;
using System.Runtime.Serialization;

namespace Taltevo.CommonTypes
{
    [DataContract]
    [Serializable]
    public class KeywordSearchCriteria : SearchCriteriaBase
    {
    }
}
