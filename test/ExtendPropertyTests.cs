/*
 * Exercises the device extend-property application service end to end against the shared TestApp
 * fixture. Each test first opens SignIn with a newly generated tenant id and keeps it until the
 * test ends. It then builds devices and properties through DeviceAsync, Group and Add, and checks
 * what the service reads back. The areas covered are property CRUD and tag binding, reordering,
 * group membership and sort, Excel export, paged device listings and running-status
 * initialisation.
 */
using Jalrinix.EquipmentManagement.Devices;
using Jalrinix.EquipmentManagement.Devices.Dtos;
using Jalrinix.EquipmentManagement.ExtendProperties;
using Jalrinix.EquipmentManagement.ExtendProperties.Dtos;
using OfficeOpenXml;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Xunit;
using ExtendPropertyType = Jalrinix.DeviceModelManagement.ExtendProperties.ExtendPropertyType;

namespace Jalrinix.EquipmentManagement.Tests;

public class ExtendPropertyTests : IClassFixture<TestApp>
{
    private readonly TestApp _app;

    public ExtendPropertyTests(TestApp app) => _app = app;

    private IDeviceExtendPropertyAppService Svc => _app.Get<IDeviceExtendPropertyAppService>();

    /// <summary>
    /// Appends n to a fixed prefix, so n must be a single digit for the last group to keep twelve
    /// hex digits; Unit(3) ends in 000000000003.
    /// </summary>
    private static Guid Unit(int n) => Guid.Parse("9c4e1f20-7d3a-4b5c-a000-00000000000" + n);

    /// <summary>
    /// Disposing the returned scope ends the sign-in, so tests hold it with using for their whole
    /// body.
    /// </summary>
    private IDisposable SignIn() => _app.SignIn(tenantId: Guid.NewGuid());

    /// <summary>
    /// Every property has DataType "Number", value "12.5" and DisplayName equal to FieldName;
    /// passing a tag makes it a History property bound to that tag, otherwise it is a plain
    /// property with no tag.
    /// </summary>
    private static DeviceExtendPropertyCreateOrUpdateDto Input(Guid device, string field, int sort = 0, string tag = null) => new()
    {
        DeviceId = device, FieldName = field, DisplayName = field, DataType = "Number", Value = "12.5", Sort = sort,
        PropertyType = tag == null ? ExtendPropertyType.property : ExtendPropertyType.History, DataSourceTagId = tag
    };

    // One property per field; '~' marks a History field bound to tag "T" + field.
    private async Task<(DeviceDto Device, List<Guid> Props)> DeviceAsync(string name, Guid? org, params string[] fields)
    {
        var device = await _app.Get<IDeviceAppService>().CreateAsync(new DeviceCreateDto { Name = name, ManageOrganizationUnitId = org });
        var props = new List<Guid>();
        foreach (var f in fields)
            props.Add((await Svc.CreateAsync(Input(device.Id, f.TrimStart('~'), props.Count, f[0] == '~' ? "T" + f : null))).Id);
        return (device, props);
    }

    private Task<DeviceExtendPropertyGroupDto> Group(Guid device, string name = "G", ExtendPropertyType type = ExtendPropertyType.property) =>
        Svc.CreateDeviceExtendPropertyGroupAsync(new() { DeviceId = device, Name = name, PropertyType = type });

    private Task Add(Guid group, List<Guid> props) => Svc.AddExtendPropertyToGroupAsync(new() { GroupId = group, Properties = props });

    /// <summary>
    /// Joins member field names in the order the group returns them, e.g. "cab", fetching each
    /// property with a blocking .Result.
    /// </summary>
    private async Task<string> OrderInGroup(Guid device, Guid group) => string.Concat(
        (await Svc.GetDeviceExtendPropertyGroupsAsync(device)).Items.Single(g => g.Id == group).Properties
        .Select(r => Svc.GetAsync(r.PropertyId).Result.FieldName));

    [Fact]
    public async Task Properties_create_bind_update_get_value_lock()
    {
        using var _ = SignIn();
        var (d, p) = await DeviceAsync("P", null, "a");
        var h = await Svc.CreateNoAuthAsync(Input(d.Id, "h", 1, "T-1"));
        // Single() requires exactly one tag row per device, so the later updates must rebind the
        // existing tag rather than add rows.
        async Task<string> Tag() => (await _app.Get<IDeviceDataSourceTagRepository>().GetListAsync(x => x.DeviceId == d.Id)).Single().TagId;
        Assert.Equal("T-1", await Tag());
        await Svc.UpdateAsync(h.Id, Input(d.Id, "h", 1, "T-2"));
        Assert.Equal("T-2", await Tag());
        // Copies the stored extra properties onto a T-3 input; the returned DataSourceTagId must
        // still follow the new tag, not a copied value.
        var moved = Input(d.Id, "h", 1, "T-3");
        foreach (var (key, value) in (await Svc.GetAsync(h.Id)).ExtraProperties) moved.ExtraProperties[key] = value;
        Assert.Equal("T-3", (await Svc.UpdateAsync(h.Id, moved)).ExtraProperties["DataSourceTagId"]);

        await Svc.UpdateAsync(p[0], Input(d.Id, "a2", 3));
        Assert.Equal("a2", (await Svc.GetValueAsync(new() { DeviceId = d.Id, PropertyId = p[0] })).FieldName);
        // A wrong property id or a wrong device id yields null rather than an exception.
        Assert.Null(await Svc.GetValueAsync(new() { DeviceId = d.Id, PropertyId = d.Id }));
        Assert.Null(await Svc.GetValueAsync(new() { DeviceId = h.Id, PropertyId = p[0] }));

        await Svc.LockAsync(p[0], true);
        Assert.Equal(true, (await Svc.GetAsync(p[0])).ExtraProperties["IsLocked"]);
    }

    [Fact]
    public async Task Properties_by_code_and_delete_leaves_groups()
    {
        using var _ = SignIn();
        var (d, p) = await DeviceAsync("P", null, "a", "b");
        // With both a random DeviceId and a real DeviceCode set, the code finds the device and its
        // two properties.
        Assert.Equal(2, (await Svc.GetDevicePropertiesAsync(new() { DeviceId = Guid.NewGuid(), DeviceCode = d.Code })).Items.Count);
        await Assert.ThrowsAsync<UserFriendlyException>(() => Svc.GetDevicePropertiesAsync(new() { DeviceCode = "none" }));

        var g = await Group(d.Id);
        await Add(g.Id, p);
        // Deleting a grouped property drops it from the group's members while the group itself
        // stays.
        await Svc.DeleteAsync(p[0]);
        Assert.Equal("b", await OrderInGroup(d.Id, g.Id));
        await Assert.ThrowsAsync<EntityNotFoundException>(() => Svc.GetAsync(p[0]));
    }

    [Fact]
    public async Task ReOrder_before_or_after_target()
    {
        using var _ = SignIn();
        var (_, p) = await DeviceAsync("P", null, "a", "b", "c");
        string Order(List<DeviceExtendPropertyDto> l) => string.Concat(l.OrderBy(x => x.Sort).Select(x => x.FieldName));
        // From a0 b1 c2, moving c before a (-1) gives "cab"; then moving a after b (1) gives
        // "cba", read by Sort values.
        Assert.Equal("cab", Order(await Svc.ReOrderAsync(p[2], p[0], -1)));
        Assert.Equal("cba", Order(await Svc.ReOrderAsync(p[0], p[1], 1)));
        await Assert.ThrowsAsync<UserFriendlyException>(() => Svc.ReOrderAsync(p[0], Guid.NewGuid(), 1));
    }

    [Fact]
    public async Task Groups_create_once_unique_names_delete_only_empty()
    {
        using var _ = SignIn();
        var (d, p) = await DeviceAsync("P", null, "a", "b", "c");
        var g = await Group(d.Id);
        // Creating a group with an existing name and type returns the existing group instead of a
        // second one.
        Assert.Equal(g.Id, (await Group(d.Id)).Id);
        var h = await Group(d.Id, "H", ExtendPropertyType.History);
        var k = await Group(d.Id, "K");
        await Assert.ThrowsAsync<UserFriendlyException>(() => Svc.UpdateDeviceExtendPropertyGroupAsync(k.Id, new() { Name = "G" }));
        // Renaming the History group to "G" succeeds, although renaming property group K to "G"
        // just failed.
        Assert.Equal("G", (await Svc.UpdateDeviceExtendPropertyGroupAsync(h.Id, new() { Name = "G" })).Name);

        await Add(g.Id, [p[2], p[0]]);
        // Members already present keep their place and only b is appended, so c, a from the first
        // call stay first.
        await Add(g.Id, [p[0], p[1], p[2]]);
        Assert.Equal("cab", await OrderInGroup(d.Id, g.Id));
        await Svc.DeleteExtendPropertyFromGroupAsync(new() { GroupId = g.Id, PropertyId = p[2] });
        Assert.Equal("ab", await OrderInGroup(d.Id, g.Id));

        // A group that still has members cannot be deleted; the emptied K can.
        await Assert.ThrowsAsync<UserFriendlyException>(() => Svc.DeleteDeviceExtendPropertyGroupAsync(g.Id));
        await Svc.DeleteDeviceExtendPropertyGroupAsync(k.Id);
        var all = await Svc.GetDeviceWithExtendPropertyAsync(d.Id);
        Assert.Equal([ExtendPropertyType.property, ExtendPropertyType.History], all.DeviceExtendPropertyGroups.Select(x => x.PropertyType));
        // After removing c, the remaining members' sorts are compacted to 0 and 1.
        Assert.Equal([0, 1], all.DeviceExtendPropertyGroups[0].Properties.Select(x => x.Sort));
    }

    /// <summary>
    /// Moving c up to 0 places it there; moving a down to 2 leaves it before c, giving b a c.
    /// </summary>
    [Theory]
    [InlineData(2, 0, "cab")]
    [InlineData(0, 2, "bac")]
    public async Task Sort_in_group_up_to_place_down_before_it(int from, int sort, string order)
    {
        using var _ = SignIn();
        var (d, p) = await DeviceAsync("P", null, "a", "b", "c");
        var g = await Group(d.Id);
        await Add(g.Id, p);
        await Svc.SetExtendPropertySortInGroupAsync(new() { GroupId = g.Id, ExtendPropertyId = p[from], Sort = sort });
        Assert.Equal(order, await OrderInGroup(d.Id, g.Id));
    }

    [Fact]
    public async Task Download_one_row_per_property_with_group()
    {
        using var _ = SignIn();
        var (d, p) = await DeviceAsync("P", null, "a", "~b", "c");
        var g = await Group(d.Id);
        await Add(g.Id, [p[2], p[0]]);
        using var xlsx = new ExcelPackage(new FileInfo((await Svc.DownloadExtendPropertiesAsync(d.Id)).FilePath));
        var sheet = xlsx.Workbook.Worksheets[0];
        // Row 1 is the header; rows 2 through the last used row are joined across columns 2 to 6:
        // group, field, display name, value, type.
        var rows = Enumerable.Range(2, sheet.Dimension.End.Row - 1).Select(r => string.Join(":", sheet.Cells[r, 2, r, 6].Select(c => c.Text)));
        // Grouped rows come first, ordered by property sort (a before c even though added c, a),
        // then ungrouped b with an empty group cell.
        Assert.Equal(["G:a:a:12.5:property", "G:c:c:12.5:property", ":b:b:12.5:History"], rows);
    }

    [Fact]
    public async Task Device_lists_by_unit_filter_type_page()
    {
        using var _ = SignIn();
        // X has a plain and a History property and the only group, Y has one property, Z has none.
        var (x, _) = await DeviceAsync("Xpump", Unit(3), "a", "~t");
        await DeviceAsync("Yfan", Unit(5), "s");
        await DeviceAsync("Zidle", Unit(1));
        await Group(x.Id);
        var grouped = await Svc.GetDeviceExtendPropertyGroupsByDeviceAsync(new());
        // Only devices with a group are listed, so the total is 1 and X carries both of its
        // properties.
        Assert.Equal((1, "Xpump", 2), (grouped.TotalCount, grouped.Items[0].Name, grouped.Items[0].ExtendPropertyDto.Count));

        async Task<string> List(GetDevicePropertiesGroupRequestDto q)
        {
            var r = await Svc.GetDeviceExtendPropertyByDeviceAsync(q);
            return r.TotalCount + string.Concat(r.Items.Select(i => i.Name[0]));
        }
        // Z never appears, having no properties; the string is the total followed by the first
        // letters of the returned names.
        Assert.Equal("2XY", await List(new()));
        Assert.Equal("1X", await List(new() { OrgId = Unit(1) }));
        Assert.Equal("1Y", await List(new() { Filter = "fan" }));
        // Skipping one with page size one still reports the total of 2 and returns Y.
        Assert.Equal("2Y", await List(new() { SkipCount = 1, MaxResultCount = 1 }));
        var rt = await Svc.GetDeviceExtendPropertyByDeviceAsync(new() { propertyType = ExtendPropertyType.History });
        // The History filter returns only X, but with both of its properties; the plain one has no
        // tagkey.
        Assert.Equal([null, "T~t"], rt.Items.Single().ExtendPropertyDto.Select(p => p.ExtraProperties["tagkey"]));

        var info = (await Svc.GetDeviceInfoWithExtendPropertyAsync(new() { DeviceId = x.Id })).Items.Single();
        // Values come back as decimals keyed by field name, next to the device's Name.
        Assert.Equal((12.5m, 12.5m, "Xpump"), (info["a"], info["t"], info["Name"]));
        Assert.Empty((await Svc.GetDeviceInfoWithExtendPropertyAsync(new() { DeviceId = Guid.NewGuid() })).Items);
    }

    [Fact]
    public async Task Status_init_adds_running_status_once()
    {
        using var _ = SignIn();
        var (x, _) = await DeviceAsync("X", null, "a");
        var (y, _) = await DeviceAsync("Y", null);
        await Svc.DeviceStatusExtendPropertyInitAsync();
        // Running init twice must still leave a single status property per device, which Single()
        // below enforces.
        await Svc.DeviceStatusExtendPropertyInitAsync();
        // The status sort is one past the existing count: X with one property gets 2, Y with none
        // gets 1.
        foreach (var (d, sort) in new[] { (x, 2), (y, 1) })
        {
            var s = (await Svc.GetDevicePropertiesAsync(new() { DeviceId = d.Id })).Items.Single(p => p.DisplayName == "设备运行状态");
            Assert.Equal(("DataSource", sort), (s.DataType, s.Sort));
            Assert.Contains("8e10-000000000001", s.DataTypeId);
        }
    }
}
