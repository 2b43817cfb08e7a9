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
    const string M = "3a0f6a2e-1c4b-4f3e-9a51-6d2c0b7e1a0", A = "3f2b7c1e-0a11-4d6e-9a01-00000000000", O = "9c4e1f20-7d3a-4b5c-a000-00000000000";
    static readonly Guid M1 = G(M + 1), M2 = G(M + 2), A1 = G(A + 1), A2 = G(A + 2), Ou1 = G(O + 1), Ou3 = G(O + 3);
    readonly TestApp _app;
    public DeviceTests(TestApp app) => _app = app;
    IDeviceAppService S => _app.Get<IDeviceAppService>();
    static Guid G(string s) => Guid.Parse(s);
    IDisposable Tenant() => _app.SignIn(tenantId: Guid.NewGuid());
    static string N(IEnumerable<DeviceDto> l) => string.Join(",", l.Select(x => x.Name));

    Task<DeviceDto> New(string name, string status = "运行", Guid? model = null, Guid? ou = null) =>
        S.CreateAsync(new() { Name = name, Status = status, FromModelInstanceId = model, ManageOrganizationUnitId = ou });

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
        return (l, string.Join(",", l.Select(p => p.FieldName + p.Sort)) + "|" + (await m.GetExtendPropertiesGroupAsync(d)).Count);
    }

    [Fact]
    public async Task Create_needs_a_user_and_sets_code_status_position()
    {
        foreach (var c in new Func<Task>[] { () => New("x"), () => S.UpdateAsync(A1, new()), () => S.DeleteAsync(A1) })
            await Assert.ThrowsAsync<AbpAuthorizationException>(c);
        using var _ = Tenant();
        var d = await S.CreateAsync(new() { Name = "P", Status = "运行", DeviceGroupId = A1, DeviceStatuId = A2, Position = new() { Map = "m", Geometry = "g" } });
        Assert.Matches("^DC[0-9]{4}$", d.Code);
        Assert.NotEqual(d.Code, (await New("Q")).Code);
        Assert.Equal(("运行", A1, A2, "m", "g"), (d.Status, d.DeviceGroupId, d.DeviceStatuId, d.Location, d.Geometry));
    }

    [Fact]
    public async Task Update_sets_status_keeps_position()
    {
        using var _ = Tenant();
        var d = await S.CreateAsync(new() { Name = "P", DeviceStatuId = A2, Position = new() { Map = "m" } });
        var u = await S.UpdateAsync(d.Id, new() { Name = "P2", Status = "停机", Critical = true });
        Assert.Equal(("P2", "停机", null, "m", true, d.Code), (u.Name, u.Status, u.DeviceStatuId, u.Location, u.Critical, u.Code));
    }

    [Fact]
    public async Task Delete_removes_only_that_device()
    {
        using var _ = Tenant();
        var a = await New("A");
        var b = await New("B");
        await S.DeleteAsync(a.Id);
        await Assert.ThrowsAsync<EntityNotFoundException>(() => S.GetAsync(a.Id));
        Assert.Equal("B", (await S.GetAsync(b.Id)).Name);
    }

    [Fact]
    public async Task GetList_filters_sorts_pages_and_counts()
    {
        using var _ = Tenant();
        var a = await New("Pump A", ou: Ou3);
        var b = await New("Fan B", "停机", M1, Ou1);
        await Edit(b.Id, x => x.SetCritical(true));
        await Edit(a.Id, x => x.SetAssetId(A1));
        foreach (var (q, names) in new (GetDevcieRequestDto, string)[] {
            (new() { Filter = "Pump" }, "Pump A"), (new() { IsBound = true }, "Pump A"), (new() { IsBound = false }, "Fan B"),
            (new() { DeviceModelId = M1 }, "Fan B"), (new() { Status = "停机" }, "Fan B"), (new() { IsCrucial = true }, "Fan B"),
            (new() { ManageOrganizationUnitId = Ou1 }, "Fan B"),
            (new() { ManageOrganizationUnitId = Ou1, IncludeOrganizationUnitChildrenIds = true, Sorting = "Name" }, "Fan B,Pump A"),
            (new() { Sorting = "Name desc", SkipCount = 1 }, "Fan B") })
        {
            var r = await S.GetListAsync(q);
            Assert.Equal(names, N(r.Items));
            Assert.Equal(q.SkipCount + r.Items.Count, r.TotalCount);
        }
    }

    [Fact]
    public async Task GetListAll_sees_every_tenant()
    {
        using (Tenant()) await New("Other");
        using var _ = Tenant();
        await New("Mine");
        var all = N((await S.GetListAllAsync(new())).Items);
        Assert.Contains("Other", all);
        Assert.Contains("Mine", all);
    }

    [Fact]
    public async Task Lists_by_model_leave_out_scrapped()
    {
        using var _ = Tenant();
        await New("Free");
        await New("Scrap", "已报废");
        await New("Mod", model: M1);
        var r = new[] { await S.GetDevicesByModelIdAsync(null), await S.GetListByDeviceModelIdAsync(null),
            await S.GetDevicesByModelIdAsync(M1), await S.GetListByDeviceModelIdAsync(M1) };
        Assert.Equal("Free;Free;Mod;Mod", string.Join(";", r.Select(x => N(x.Items))));
    }

    [Fact]
    public async Task Count_in_model_cached_until_update()
    {
        using var _ = Tenant();
        await New("A", model: M1);
        Assert.Equal(1, await S.GetCountInDeviceModelAsync(M1));
        var b = await New("B", model: M1);
        Assert.Equal(1, await S.GetCountInDeviceModelAsync(M1));
        await S.UpdateAsync(b.Id, new() { Name = "B", FromModelInstanceId = M1 });
        Assert.Equal(2, await S.GetCountInDeviceModelAsync(M1));
    }

    [Fact]
    public async Task Lookups_by_id_code_and_asset()
    {
        using var _ = Tenant();
        var a = await New("L1");
        var b = await New("L2");
        await Edit(a.Id, x => x.SetAssetId(A1));
        Assert.True(await S.CheckDeviceIsExistAsync(b.Id));
        Assert.False(await S.CheckDeviceIsExistAsync(A1));
        Assert.Equal(b.Id, (await S.GetDeviceByCodeAsync(b.Code)).Id);
        await Assert.ThrowsAsync<EntityNotFoundException>(() => S.GetDeviceByCodeAsync("none"));
        Assert.Equal(a.Id, (await S.GetDeviceByAssetIdAsync(A1)).Id);
        Assert.Null(await S.GetDeviceByAssetIdAsync(A2));
        Assert.Equal([a.Id], await S.GetDeviceIdsAsync([A1, A2]));
        Assert.Equal([A1], await S.GetAssetIdsAsync([a.Id, b.Id]));
        Assert.Null(await S.GetDeviceIdsAsync([]));
        Assert.Null(await S.GetAssetIdsAsync([]));
        Assert.Equal("1#空压机", (await S.GetDeviceWithAssetAsync(a.Id)).Asset.Name);
        Assert.Null((await S.GetDeviceWithAssetAsync(b.Id)).Asset);
        Assert.Equal(a.Id, (await S.GetAssetAndDeviceAsync(A1)).Device.Id);
        Assert.Null((await S.GetAssetAndDeviceAsync(A2)).Device);
        var w = await S.GetDevicesWithAssetAsync(new() { Sorting = "Name" });
        Assert.Equal((2, "1#空压机", null), (w.TotalCount, w.Items[0].Asset.Name, w.Items[1].Asset));
    }

    [Fact]
    public async Task BindModel_and_Sync_copy_update_delete_from_model()
    {
        using var _ = Tenant();
        var d = await New("C");
        await Assert.ThrowsAsync<EntityNotFoundException>(() => S.BindModelAsync(new() { ModelId = M1, AssetIds = { d.Id, A1 } }));
        await S.BindModelAsync(new() { ModelId = M1, AssetIds = { d.Id } });
        await S.SyncFromDeviceModelAsync(new() { DeviceModelId = M1 });
        var (ps, f) = await Props(d.Id);
        Assert.Equal("RatedPower0,SupplyWaterTemp1,Manufacturer2|2", f);
        ps[0].Sort = ps[1].Sort = 9;
        ps[1].SetIsLocked(false);
        await _app.Get<IExtendPropertyRepository>().UpdateManyAsync(ps);
        await S.SyncFromDeviceModelAsync(new() { DeviceModelId = M1, DeviceIds = { d.Id } });
        Assert.Equal("RatedPower0,Manufacturer2,SupplyWaterTemp9|2", (await Props(d.Id)).f);
        await S.BindModelAsync(new() { ModelId = M2, AssetIds = { d.Id } });
        await S.SyncFromDeviceModelAsync(new() { DeviceModelId = M2 });
        Assert.Equal("Frequency0,RatedFlow1|1", (await Props(d.Id)).f);
    }

    [Fact]
    public async Task Licence_refuses_model_and_link_creation()
    {
        using var _ = Tenant();
        foreach (var call in new Func<Task>[] {
            () => S.CreateDeviceFromModelAsync(new() { DeviceModelId = M1, Count = 2 }),
            () => S.ImportFromLinkAsync(new() { Data = { new() { Id = A1 }, new() { Id = A2 } } }) })
            Assert.Equal(DeviceAuthChecker.RefusedMessage, (await Assert.ThrowsAsync<UserFriendlyException>(call)).Message);
        Assert.Equal(0, (await S.GetListAsync(new())).TotalCount);
        Assert.Equal(0, await _app.Get<IExtendPropertyRepository>().GetCountAsync());
    }
}
