// Stand-in for the ABP framework's clock (Volo.Abp.Timing is not served): local time, no time-zone conversion.
using System;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Timing;

public interface IClock
{
    DateTime Now { get; }
}

public class Clock : IClock, ISingletonDependency
{
    public DateTime Now => DateTime.Now;
}
