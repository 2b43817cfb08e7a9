/*
 * Checks the device application service end to end. It covers authorization, codes and positions
 * on create, update and delete, and list filters and paging. It also covers tenant isolation,
 * lists and counts by model, lookups by id, code and asset, binding and syncing model properties,
 * and the licence refusal. Most tests sign in under a new tenant, so their lists and counts only
 * see the devices they create. Edit and Props go around the application service, to the device
 * repository and IDeviceExtendPropertyManager, to change entities directly and to read properties
 * back.
 */
using Jalrinix.EquipmentManagement.Devices;
using Jalrinix.EquipmentManagement.Devices.Dtos;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Volo.Abp;
using Volo.Abp.Authorization;
using Volo.Abp.Domain.Entities;
using Xunit;

namespace Jalrinix.EquipmentManagement.Tests;

public class DeviceTests : IClassFixture<TestApp>
{
    // Ids of stubs/data: device models 冷水机组 and 冷却水泵, assets 1#空压机 and 2#空压机, organisation units 总部 and its grandchild 空压站.
    static readonly Guid ChillerModel = Guid.Parse("3a0f6a2e-1c4b-4f3e-9a51-6d2c0b7e1a01"), PumpModel = Guid.Parse("3a0f6a2e-1c4b-4f3e-9a51-6d2c0b7e1a02"),
        CompressorAsset = Guid.Parse("3f2b7c1e-0a11-4d6e-9a01-000000000001"), SecondCompressorAsset = Guid.Parse("3f2b7c1e-0a11-4d6e-9a01-000000000002"),
        Headquarters = Guid.Parse("9c4e1f20-7d3a-4b5c-a000-000000000001"), CompressorStation = Guid.Parse("9c4e1f20-7d3a-4b5c-a000-000000000003");
    readonly TestApp _app;
    public DeviceTests(TestApp app) => _app = app;
    IDeviceAppService Devices => _app.Get<IDeviceAppService>();
    /// <summary>
    /// Signs in under a new tenant; the sign-in lasts until the returned value is disposed.
    /// </summary>
    IDisposable Tenant() => _app.SignIn(tenantId: Guid.NewGuid());
    /// <summary>
    /// Joins device names with commas, as in "Fan B,Pump A".
    /// </summary>
    static string Names(IEnumerable<DeviceDto> l) => string.Join(",", l.Select(x => x.Name));

    /// <summary>
    /// Creates a device with status "运行" unless another status is given, optionally from a model
    /// and under a managing organisation unit.
    /// </summary>
    Task<DeviceDto> New(string name, string status = "运行", Guid? model = null, Guid? ou = null) =>
        Devices.CreateAsync(new() { Name = name, Status = status, FromModelInstanceId = model, ManageOrganizationUnitId = ou });

    /// <summary>
    /// Loads the Device entity, applies f and saves it, so settings such as critical or asset are
    /// made on the entity itself.
    /// </summary>
    async Task Edit(Guid id, Func<Device, Device> f)
    {
        var r = _app.Get<IDeviceRepository>();
        await r.UpdateAsync(f(await r.GetAsync(id)));
    }

    async Task<(List<ExtendProperty> l, string f)> Props(Guid id)
    {
        var m = _app.Get<IDeviceExtendPropertyManager>();
        var d = await _app.Get<IDeviceRepository>().GetAsync(id);
        var l = await m.GetExtendPropertiesAsync(d);
        // Lists each property as FieldName plus Sort in returned order, then "|" and the group
        // count, e.g. "RatedPower0,SupplyWaterTemp1,Manufacturer2|2".
        return (l, string.Join(",", l.Select(p => p.FieldName + p.Sort)) + "|" + (await m.GetExtendPropertiesGroupAsync(d)).Count);
    }

    [Fact]
    public async Task Create_needs_a_user_and_sets_code_status_position()
    {
        // Before any sign-in, create, update and delete all throw AbpAuthorizationException, even
        // with an asset id standing where a device id belongs.
        foreach (var c in new Func<Task>[] { () => New("x"), () => Devices.UpdateAsync(CompressorAsset, new()), () => Devices.DeleteAsync(CompressorAsset) })
            await Assert.ThrowsAsync<AbpAuthorizationException>(c);
        using var _ = Tenant();
        var d = await Devices.CreateAsync(new() { Name = "P", Status = "运行", DeviceGroupId = CompressorAsset, DeviceStatuId = SecondCompressorAsset, Position = new() { Map = "m", Geometry = "g" } });
        // Codes are "DC" plus four digits, and each new device gets a different one.
        Assert.Matches("^DC[0-9]{4}$", d.Code);
        Assert.NotEqual(d.Code, (await New("Q")).Code);
        // Position.Map comes back as Location and Position.Geometry as Geometry. Group and status
        // ids come back as given.
        Assert.Equal(("运行", CompressorAsset, SecondCompressorAsset, "m", "g"), (d.Status, d.DeviceGroupId, d.DeviceStatuId, d.Location, d.Geometry));
    }

    [Fact]
    public async Task Update_sets_status_keeps_position()
    {
        using var _ = Tenant();
        var d = await Devices.CreateAsync(new() { Name = "P", DeviceStatuId = SecondCompressorAsset, Position = new() { Map = "m" } });
        // The update gives no status id and no position: DeviceStatuId becomes null, while
        // Location stays "m" and the code is unchanged.
        var u = await Devices.UpdateAsync(d.Id, new() { Name = "P2", Status = "停机", Critical = true });
        Assert.Equal(("P2", "停机", null, "m", true, d.Code), (u.Name, u.Status, u.DeviceStatuId, u.Location, u.Critical, u.Code));
    }

    [Fact]
    public async Task Delete_removes_only_that_device()
    {
        using var _ = Tenant();
        var a = await New("A");
        var b = await New("B");
        await Devices.DeleteAsync(a.Id);
        await Assert.ThrowsAsync<EntityNotFoundException>(() => Devices.GetAsync(a.Id));
        Assert.Equal("B", (await Devices.GetAsync(b.Id)).Name);
    }

    [Fact]
    public async Task GetList_filters_sorts_pages_and_counts()
    {
        using var _ = Tenant();
        // a sits in 空压站, a grandchild of 总部, and later gets an asset. b sits in 总部, has the
        // chiller model and status "停机", and is marked critical.
        var a = await New("Pump A", ou: CompressorStation);
        var b = await New("Fan B", "停机", ChillerModel, Headquarters);
        await Edit(b.Id, x => x.SetCritical(true));
        await Edit(a.Id, x => x.SetAssetId(CompressorAsset));
        // Each query is paired with the expected names. IsBound means having an asset, and 总部
        // alone finds only b until its children are included.
        foreach (var (q, names) in new (GetDevcieRequestDto, string)[] {
            (new() { Filter = "Pump" }, "Pump A"), (new() { IsBound = true }, "Pump A"), (new() { IsBound = false }, "Fan B"),
            (new() { DeviceModelId = ChillerModel }, "Fan B"), (new() { Status = "停机" }, "Fan B"), (new() { IsCrucial = true }, "Fan B"),
            (new() { ManageOrganizationUnitId = Headquarters }, "Fan B"),
            (new() { ManageOrganizationUnitId = Headquarters, IncludeOrganizationUnitChildrenIds = true, Sorting = "Name" }, "Fan B,Pump A"),
            (new() { Sorting = "Name desc", SkipCount = 1 }, "Fan B") })
        {
            var r = await Devices.GetListAsync(q);
            Assert.Equal(names, Names(r.Items));
            // Every expected result is the last page, so TotalCount equals SkipCount plus the item
            // count. For "Name desc" with SkipCount 1, Pump A is skipped and 1 + 1 = 2.
            Assert.Equal(q.SkipCount + r.Items.Count, r.TotalCount);
        }
    }

    [Fact]
    public async Task GetListAll_keeps_to_the_tenant()
    {
        // A device made in another tenant must not show up in the list below.
        using (Tenant()) await New("Other");
        using var _ = Tenant();
        await New("Mine");
        Assert.Equal("Mine", Names((await Devices.GetListAllAsync(new())).Items));
    }

    [Fact]
    public async Task Lists_by_model_leave_out_scrapped()
    {
        using var _ = Tenant();
        await New("Free");
        await New("Scrap", "已报废");
        await New("Mod", model: ChillerModel);
        // With a null model, both methods list only the device that has no model and is not "已报废".
        // With the chiller model, both list Mod.
        var r = new[] { await Devices.GetDevicesByModelIdAsync(null), await Devices.GetListByDeviceModelIdAsync(null),
            await Devices.GetDevicesByModelIdAsync(ChillerModel), await Devices.GetListByDeviceModelIdAsync(ChillerModel) };
        Assert.Equal("Free;Free;Mod;Mod", string.Join(";", r.Select(x => Names(x.Items))));
    }

    [Fact]
    public async Task Count_in_model_cached_until_update()
    {
        using var _ = Tenant();
        await New("A", model: ChillerModel);
        Assert.Equal(1, await Devices.GetCountInDeviceModelAsync(ChillerModel));
        var b = await New("B", model: ChillerModel);
        // The count stays 1 after B is created from the model and reaches 2 only once B is
        // updated.
        Assert.Equal(1, await Devices.GetCountInDeviceModelAsync(ChillerModel));
        await Devices.UpdateAsync(b.Id, new() { Name = "B", FromModelInstanceId = ChillerModel });
        Assert.Equal(2, await Devices.GetCountInDeviceModelAsync(ChillerModel));
    }

    [Fact]
    public async Task Lookups_by_id_code_and_asset()
    {
        using var _ = Tenant();
        var a = await New("L1");
        var b = await New("L2");
        await Edit(a.Id, x => x.SetAssetId(CompressorAsset));
        Assert.True(await Devices.CheckDeviceIsExistAsync(b.Id));
        // An asset id is not a device id, so the check is false.
        Assert.False(await Devices.CheckDeviceIsExistAsync(CompressorAsset));
        Assert.Equal(b.Id, (await Devices.GetDeviceByCodeAsync(b.Code)).Id);
        await Assert.ThrowsAsync<EntityNotFoundException>(() => Devices.GetDeviceByCodeAsync("none"));
        Assert.Equal(a.Id, (await Devices.GetDeviceByAssetIdAsync(CompressorAsset)).Id);
        Assert.Null(await Devices.GetDeviceByAssetIdAsync(SecondCompressorAsset));
        // Asset ids map to device ids, and assets with no device are skipped. The reverse maps
        // devices to assets and skips b, which has none.
        Assert.Equal([a.Id], await Devices.GetDeviceIdsAsync([CompressorAsset, SecondCompressorAsset]));
        Assert.Equal([CompressorAsset], await Devices.GetAssetIdsAsync([a.Id, b.Id]));
        // Empty input lists give null, not empty lists.
        Assert.Null(await Devices.GetDeviceIdsAsync([]));
        Assert.Null(await Devices.GetAssetIdsAsync([]));
        Assert.Equal("1#空压机", (await Devices.GetDeviceWithAssetAsync(a.Id)).Asset.Name);
        Assert.Null((await Devices.GetDeviceWithAssetAsync(b.Id)).Asset);
        Assert.Equal(a.Id, (await Devices.GetAssetAndDeviceAsync(CompressorAsset)).Device.Id);
        Assert.Null((await Devices.GetAssetAndDeviceAsync(SecondCompressorAsset)).Device);
        var w = await Devices.GetDevicesWithAssetAsync(new() { Sorting = "Name" });
        // Sorted by name, L1 with its asset comes first and L2 has none. TotalCount 2 covers both
        // of this tenant's devices.
        Assert.Equal((2, "1#空压机", null), (w.TotalCount, w.Items[0].Asset.Name, w.Items[1].Asset));
    }

    [Fact]
    public async Task BindModel_and_Sync_copy_update_delete_from_model()
    {
        using var _ = Tenant();
        var d = await New("C");
        // The asset id in AssetIds matches no device, so binding throws EntityNotFoundException;
        // binding d alone then works.
        await Assert.ThrowsAsync<EntityNotFoundException>(() => Devices.BindModelAsync(new() { ModelId = ChillerModel, AssetIds = { d.Id, CompressorAsset } }));
        await Devices.BindModelAsync(new() { ModelId = ChillerModel, AssetIds = { d.Id } });
        await Devices.SyncFromDeviceModelAsync(new() { DeviceModelId = ChillerModel });
        var (ps, f) = await Props(d.Id);
        // Syncing copies the chiller model's three properties with sorts 0 to 2, in two groups.
        Assert.Equal("RatedPower0,SupplyWaterTemp1,Manufacturer2|2", f);
        // RatedPower and SupplyWaterTemp both get sort 9, and SupplyWaterTemp is unlocked before
        // the second sync.
        ps[0].Sort = ps[1].Sort = 9;
        ps[1].SetIsLocked(false);
        await _app.Get<IExtendPropertyRepository>().UpdateManyAsync(ps);
        await Devices.SyncFromDeviceModelAsync(new() { DeviceModelId = ChillerModel, DeviceIds = { d.Id } });
        // The sync resets the locked RatedPower to sort 0 but keeps the unlocked SupplyWaterTemp
        // at 9, which now lists last.
        Assert.Equal("RatedPower0,Manufacturer2,SupplyWaterTemp9|2", (await Props(d.Id)).f);
        await Devices.BindModelAsync(new() { ModelId = PumpModel, AssetIds = { d.Id } });
        await Devices.SyncFromDeviceModelAsync(new() { DeviceModelId = PumpModel });
        // Binding the pump model and syncing replaces all chiller properties, the unlocked one
        // included, with the pump's two in one group.
        Assert.Equal("Frequency0,RatedFlow1|1", (await Props(d.Id)).f);
    }

    [Fact]
    public async Task Licence_refuses_model_and_link_creation()
    {
        using var _ = Tenant();
        foreach (var call in new Func<Task>[] {
            () => Devices.CreateDeviceFromModelAsync(new() { DeviceModelId = ChillerModel, Count = 2 }),
            () => Devices.ImportFromLinkAsync(new() { Data = { new() { Id = CompressorAsset }, new() { Id = SecondCompressorAsset } } }) })
            Assert.Equal(DeviceAuthChecker.RefusedMessage, (await Assert.ThrowsAsync<UserFriendlyException>(call)).Message);
        // Nothing is left behind: the tenant has no devices and the repository counts no extend
        // properties.
        Assert.Equal(0, (await Devices.GetListAsync(new())).TotalCount);
        Assert.Equal(0, await _app.Get<IExtendPropertyRepository>().GetCountAsync());
    }
}
