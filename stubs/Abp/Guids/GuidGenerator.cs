// Stand-in for the ABP framework's Guid generator (Volo.Abp.Guids is not served): time-ordered v7 Guids.
using System;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Guids;

public interface IGuidGenerator
{
    Guid Create();
}

public class SequentialGuidGenerator : IGuidGenerator, ISingletonDependency
{
    public Guid Create() => Guid.CreateVersion7();
}
