/*
 * Produces device codes by calling ICodeGeneratorAppService with the "Coder.DeviceCode" business
 * name and a "DevicePrefix" parameter. Dependency(ReplaceServices = true) makes this class the
 * registered IDeviceCodeGenerator.
 */
using Jalrinix.Coder.Coding;
using Jalrinix.Coder.Coding.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Services;

namespace Jalrinix.EquipmentManagement.Devices
{
    /// <summary>
    /// Http编码生成器
    /// </summary>
    [Dependency(ReplaceServices = true)]
    public class RemoteDeviceCodeGenerator : IDeviceCodeGenerator, ITransientDependency
    {
        /// <summary>
        /// 获取或设置服务提供者
        /// </summary>
        public IAbpLazyServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// 异步生成设备编码
        /// </summary>
        /// <returns>返回生成的设备编码</returns>
        public async Task<string> CreateAsync()
        {
            // The code generator service is resolved lazily on each call through ServiceProvider.
            // That property must be set, for example by property injection, before CreateAsync
            // runs, or this line fails on null.
            var output = await ServiceProvider.LazyGetRequiredService<ICodeGeneratorAppService>().GetNextCodeAsync(new GetCodeRequestDto()
            {
                BusinessName = "Coder.DeviceCode",
                Parameters = new List<NameValue>() {
                     new NameValue("DevicePrefix","DC")
               }
            }).ConfigureAwait(false);
            // The generated code is returned exactly as the code generator service gave it.
            return output;
        }
    }
}
