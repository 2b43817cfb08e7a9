/*
 * Tests device early-warning rules: creating, listing, updating and deleting rules per device or
 * per extend property, and filling rule conditions with property values. DeviceAsync makes device
 * "C" with a stored number, a realtime number bound to a tag, and a stored string, and returns
 * their ids in that order. Conditions refer to a stored value as {[device].[property]} and to a
 * realtime one as %[device].[property]%. The lookup service replaces each reference with its
 * value.
 */
using Jalrinix.DeviceModelManagement.ExtendProperties;
using Jalrinix.EquipmentManagement.Devices;
using Jalrinix.EquipmentManagement.Devices.Dtos;
using Jalrinix.EquipmentManagement.EarlyWarnings;
using Jalrinix.EquipmentManagement.EarlyWarnings.Dtos;
using Jalrinix.EquipmentManagement.ExtendProperties;
using Jalrinix.EquipmentManagement.ExtendProperties.Dtos;
using Jalrinix.EquipmentManagement.Localization;
using Microsoft.Extensions.Localization;
using Volo.Abp;
using Xunit;

namespace Jalrinix.EquipmentManagement.Tests;

public class EarlyWarningTests : IClassFixture<TestApp>
{
    private readonly TestApp _app;

    public EarlyWarningTests(TestApp app) => _app = app;

    private async Task<(Guid, Guid, Guid, Guid)> DeviceAsync()
    {
        var d = (await _app.Get<IDeviceAppService>().CreateAsync(new DeviceCreateDto { Name = "C" })).Id;
        // A property given a tag is created as History, otherwise as a plain property; the created
        // DTO is reduced to its id.
        Task<Guid> Prop(string name, string type, string value, string tag = null) => _app.Get<IDeviceExtendPropertyAppService>()
            .CreateAsync(new DeviceExtendPropertyCreateOrUpdateDto { DeviceId = d, FieldName = name, DataType = type, Value = value,
                PropertyType = tag == null ? ExtendPropertyType.property : ExtendPropertyType.History, DataSourceTagId = tag })
            .ContinueWith(t => t.Result.Id);
        // Values: Rated "0.8", Pressure none (read through its tag), and Vendor A"B, which
        // contains a quote.
        return (d, await Prop("Rated", "Number", "0.8"), await Prop("Pressure", "Number", null, "PLC1.AirCompressor1.Pressure"),
            await Prop("Vendor", "String", "A\"B"));
    }

    [Fact]
    public async Task Rules_are_created_per_field_listed_updated_and_deleted()
    {
        using var _ = _app.SignIn();
        var (d, stored, live, _) = await DeviceAsync();
        var rules = _app.Get<IDeviceEarlyWarningConfigureAppService>();
        var input = new DeviceEarlyWarningConfigureCreateDto { DeviceId = d, ExtendPropertyId = live, Name = "High" };
        var rule = await rules.CreateAsync(input);
        Assert.Equal(live, rule.ExtendPropertyId);
        // A second rule with the same name on the same property is refused with the localized
        // "TheNameCannotBeRepeated" text. The same name is accepted on another property or on the
        // device alone.
        var refused = await Assert.ThrowsAsync<UserFriendlyException>(() => rules.CreateAsync(input));
        Assert.Equal(_app.Get<IStringLocalizer<EquipmentManagementResource>>()["TheNameCannotBeRepeated"], refused.Message);
        input.ExtendPropertyId = stored;
        await rules.CreateAsync(input);
        var onDevice = await rules.CreateAsync(new() { DeviceId = d, Name = "High" });
        Assert.Null(onDevice.ExtendPropertyId);

        var list = await rules.GetListAsync(new() { DeviceId = d, ExtendPropertyId = live });
        Assert.Equal(rule.Id, Assert.Single(list.Items).Id);
        // Listing by device without a property id returns only the device-level rule, not the
        // rules on properties.
        Assert.Equal(onDevice.Id, Assert.Single((await rules.GetListAsync(new() { DeviceId = d })).Items).Id);
        Assert.Equal("Higher", (await rules.UpdateAsync(onDevice.Id, new() { Name = "Higher" })).Name);
        await rules.DeleteAsync(rule.Id);
        var lookup = _app.Get<IDeviceEarlyWarningConfigureLookupAppService>();
        Assert.Null(await lookup.FindByIdAsync(rule.Id));
        Assert.Equal("Higher", (await lookup.FindByIdAsync(onDevice.Id)).Name);
        Assert.Equal(stored, Assert.Single(await lookup.GetListByDeviceAsync(d, stored)).ExtendPropertyId);
        Assert.Equal(onDevice.Id, Assert.Single(await lookup.GetListByDeviceAsync(d)).Id);
        await rules.DeleteAsync(onDevice.Id);
        // Lookup by device alone leaves out the rule on the stored property, so the list is empty
        // once the device-level rule is deleted.
        Assert.Empty(await lookup.GetListByDeviceAsync(d));
    }

    [Fact]
    public async Task Condition_takes_stored_realtime_and_zero_values()
    {
        using var _ = _app.SignIn();
        var (d, stored, live, text) = await DeviceAsync();
        var lookup = _app.Get<IDeviceEarlyWarningConfigureLookupAppService>();
        // In the interpolated string, {{ and }} give single braces, so the stored reference reads
        // {[d].[stored]}.
        var condition = $"%[{d}].[{live}]% > {{[{d}].[{stored}]}} && {{[{d}].[{text}]}} != '' || {{[{d}].[{Guid.Empty}]}} == {{[{d}].[{stored}]}}";
        // The realtime Pressure reads 0.71 and the stored Rated 0.8. The string is quoted with its
        // inner quote escaped, and a reference to Guid.Empty gives 0.
        Assert.Equal("0.71 > 0.8 && \"A\\\"B\" != '' || 0 == 0.8", await lookup.GetEarlyWarningConditionWithValueAsync(condition));
        var silent = await _app.Get<IDeviceExtendPropertyAppService>().CreateAsync(new() { DeviceId = d, FieldName = "Flow", DataType = "Number",
            PropertyType = ExtendPropertyType.History, DataSourceTagId = "PLC9.NoReading" });
        // A stored reference to a property that holds no value becomes 0.
        Assert.Equal("0 > 1", await lookup.GetEarlyWarningConditionWithValueAsync($"{{[{d}].[{silent.Id}]}} > 1"));

        var rule = await _app.Get<IDeviceEarlyWarningConfigureAppService>().CreateAsync(
            new DeviceEarlyWarningConfigureCreateDto { DeviceId = d, Name = "R", Condition = condition });
        Assert.StartsWith("0.71 > 0.8", await lookup.GetEarlyWarningConditionByIdWithValueAsync(rule.Id));
        // An unknown rule id gives an empty string.
        Assert.Empty(await lookup.GetEarlyWarningConditionByIdWithValueAsync(Guid.NewGuid()));
    }
}
