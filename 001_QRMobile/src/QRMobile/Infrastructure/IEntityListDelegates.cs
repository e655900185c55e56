/*
 * Internal contract exposing a parameterless OnDataLoaded event to subscribers within this
 * assembly.
 */
using System;

namespace QRMobile.Infrastructure
{
    internal interface IEntityListDelegates
    {
		event Action OnDataLoaded;
    }
}
