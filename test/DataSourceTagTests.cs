/*
 * Covers how devices are tied to data-source tags. It tests importing tag rows by device id or
 * code, exporting the tag spreadsheet, and the background export job that notifies its caller. It
 * also tests the filtered property listings and direct links to seeded tags. Every test calls
 * Seed, so it starts from devices A and B with one History and one String property each, A's two
 * already bound. Properties are created through IDeviceExtendPropertyAppService, while tags are
 * read and written through IDeviceAppService, resolved afresh on every use of Dev.
 */
using Jalrinix.DeviceModelManagement.ExtendProperties;
using Jalrinix.EquipmentManagement.DeviceDataSourceTags;
using Jalrinix.EquipmentManagement.Devices;
using Jalrinix.EquipmentManagement.Devices.Dtos;
using Jalrinix.EquipmentManagement.ExtendProperties;
using Jalrinix.ExtendPropertyManagement.ExtendProperties;
using Jalrizo.Abp.Notification.Notifications;
using Jalrizo.FileManagement.Files;
using OfficeOpenXml;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Xunit;

namespace Jalrinix.EquipmentManagement.Tests;

public class DataSourceTagTests : IClassFixture<TestApp>
{
    private readonly TestApp _app;
    private IDeviceAppService Dev => _app.Get<IDeviceAppService>();

    public DataSourceTagTests(TestApp app) => _app = app;

    // A, B: History p[0], p[2] and String p[1], p[3]; A's bound to "A1", "S1".
    private async Task<(DeviceDto a, DeviceDto b, Guid[] p)> Seed()
    {
        var (a, b) = (await Dev.CreateAsync(new() { Name = "A" }), await Dev.CreateAsync(new() { Name = "B" }));
        var p = new List<Guid>();
        // Device is the outer loop, so p holds A's History, A's String, B's History and B's String
        // properties. Field names are "fHistory"/"fString" and display names "dHistory"/"dString".
        foreach (var d in new[] { a.Id, b.Id })
        foreach (var t in new[] { ExtendPropertyType.History, ExtendPropertyType.String })
            p.Add((await _app.Get<IDeviceExtendPropertyAppService>().CreateAsync(new() { DeviceId = d, FieldName = "f" + t, DisplayName = "d" + t, PropertyType = t })).Id);
        await Dev.ImportDataSourceTagsAsync(new() { Items = [Row(a.Id, null, p[0], "A1"), Row(a.Id, null, p[1], "S1")] });
        return (a, b, p.ToArray());
    }

    /// <summary>
    /// Every row uses data group "g" and a bind name of the tag id plus "n", so tag "B3" is stored
    /// with BindTagName "B3n".
    /// </summary>
    private static ImportDataSourceTagDto Row(Guid? id, string code, Guid field, string tag) => new() { DeviceId = id, DeviceCode = code, FiledId = field, DataGroup = "g", TagId = tag, BindTagName = tag + "n" };

    private async Task<List<string>> TagIds(Guid? id, string code = null) =>
        (await Dev.GetDataSourceTagsAsync(new GetDataSourceTagListDto { DeviceId = id, DeviceCode = code })).Items.Select(x => x.TagId).ToList();

    /// <summary>
    /// Joins the text of columns 1 to 6 of row r with "|", for example
    /// "&lt;id&gt;|A(&lt;code&gt;)|dHistory|&lt;p0&gt;|g|A1".
    /// </summary>
    private static string Cells(ExcelWorksheet ws, int r) => string.Join("|", Enumerable.Range(1, 6).Select(c => ws.Cells[r, c].Text));

    [Fact]
    public async Task Import_by_id_or_code_replaces_or_adds()
    {
        // A fresh tenant keeps devices made by other tests on the shared fixture out of these
        // lists.
        using var _ = _app.SignIn(tenantId: Guid.NewGuid());
        var (a, b, p) = await Seed();
        // With IsUpdate set, the row for A's p[0] replaces tag A1 by A2, and B is found by its
        // code alone.
        await Dev.ImportDataSourceTagsAsync(new() { IsUpdate = true, Items = [Row(a.Id, null, p[0], "A2"), Row(null, b.Code, p[2], "B1")] });
        // Without IsUpdate, a second row for the same property is added beside B1 rather than
        // replacing it.
        await Dev.ImportDataSourceTagsAsync(new() { Items = [Row(null, b.Code, p[2], "B2")] });
        // The random id matches no device, yet the row still lands on B through its code, as the
        // B3n lookup below shows.
        await Dev.ImportDataSourceTagAsync(Row(Guid.NewGuid(), b.Code, p[3], "B3"));
        Assert.Equal(["A2", "S1"], await TagIds(a.Id));
        Assert.Equal(["B1", "B2", "B3"], await TagIds(null, b.Code));
        Assert.Equal("B3n", (await Dev.GetDataSourceTagAsync(new() { DeviceCode = b.Code, FiledId = p[3] })).BindTagName);
        // p[3] belongs to B, so looking it up under A gives null rather than an error.
        Assert.Null(await Dev.GetDataSourceTagAsync(new() { DeviceId = a.Id, FiledId = p[3] }));
        // An import with no Items throws ArgumentNullException. A row whose device matches neither
        // id nor code throws UserFriendlyException.
        await Assert.ThrowsAsync<ArgumentNullException>(() => Dev.ImportDataSourceTagsAsync(new()));
        await Assert.ThrowsAsync<UserFriendlyException>(() => Dev.ImportDataSourceTagAsync(Row(null, "none", p[0], "X")));
    }

    [Fact]
    public async Task Tag_file_rows_per_realtime_property()
    {
        using var _ = _app.SignIn(tenantId: Guid.NewGuid());
        var (a, b, p) = await Seed();
        // Data rows start at row 3, one per History property, so the String properties p[1] and
        // p[3] get none and the last row is 4.
        var file = await Dev.GetDataSourceTagFileAsync(AppContext.BaseDirectory);
        using (var x = new ExcelPackage(new FileInfo(file.FilePath)))
        {
            var ws = x.Workbook.Worksheets[0];
            Assert.Equal($"{a.Id}|A({a.Code})|dHistory|{p[0]}|g|A1", Cells(ws, 3));
            // B's History property has no tag, so its group and tag cells are empty.
            Assert.Equal($"{b.Id}|B({b.Code})|dHistory|{p[2]}||", Cells(ws, 4));
            Assert.Equal(4, ws.Dimension.End.Row);
        }
        File.Delete(file.FilePath);
        // With the temp folder as root, the call gives null instead of a file.
        Assert.Null(await Dev.GetDataSourceTagFileAsync(Path.GetTempPath()));
    }

    [Theory]
    [InlineData("ok", NotificationSeverity.Success)]
    [InlineData("missing", NotificationSeverity.Error)]
    [InlineData("broken", NotificationSeverity.Error)]
    public async Task File_job_notifies_the_caller(string root, NotificationSeverity severity)
    {
        // A new user and tenant make this run's notification the only one whose single recipient
        // is this user.
        var (user, tenant) = (Guid.NewGuid(), Guid.NewGuid());
        var dir = Path.Combine(Path.GetTempPath(), user.ToString(), "Templates");
        Directory.CreateDirectory(dir);
        // "broken" puts a non-spreadsheet file at <root>/Templates/DeviceDataSourceTags.xlsx and
        // "missing" leaves that folder empty; both end in an Error notification. "ok" uses the
        // build output folder and ends in Success.
        if (root == "broken") File.WriteAllText(Path.Combine(dir, "DeviceDataSourceTags.xlsx"), "no xlsx");
        using (_app.SignIn(user, tenant))
        {
            await Seed();
            // The outcome arrives as a notification, which the loop below polls for after signing
            // out.
            await Dev.GetDataSourceTagFileBackAsync(root == "ok" ? AppContext.BaseDirectory : Path.GetDirectoryName(dir));
        }
        SendNotificationDto n = null;
        // Checks up to 100 times, waiting 50 ms after each miss, about 5 seconds in all.
        for (var i = 0; i < 100 && n == null; i++, await Task.Delay(50))
            n = _app.Get<SentNotificationStore>().Sent.FirstOrDefault(x => x.UserIds.Single().UserId == user);
        // The notification carries the caller's tenant as well as the severity.
        Assert.Equal((severity, tenant), (n.Severity, n.UserIds[0].TenantId.Value));
        Directory.Delete(Path.GetDirectoryName(dir), true);
        if (root != "ok") return;
        // On success, the notification's FileToken names a folder under RemoteFileHelper.Folder.
        // That folder holds exactly one file, the same four-row sheet as the direct export.
        var folder = Path.Combine(_app.Get<RemoteFileHelper>().Folder, (string)n.Data.Properties["FileToken"]);
        using var x = new ExcelPackage(new FileInfo(Directory.GetFiles(folder).Single()));
        Assert.Equal(4, x.Workbook.Worksheets[0].Dimension.End.Row);
    }

    [Fact]
    public async Task Property_lists_filter_and_page()
    {
        using var _ = _app.SignIn(tenantId: Guid.NewGuid());
        var (a, b, p) = await Seed();
        // Name filters the tags listed under each property, not the properties themselves. Both of
        // A's properties come back: p[0] with 0 tags, since A1 does not match, and p[1] with S1.
        var l = await Dev.GetDeviceDataSourceTagsListAsync(new() { DeviceId = a.Id, Name = "S1" });
        Assert.Equal([(p[0], "fHistory", 0), (p[1], "fString", 1)], l.Items.Select(x => (x.Id, x.FiledName, x.DeviceDataSourceTags.Count)));
        // Filtering by device id and field name picks B's History property p[2] together with its
        // device.
        var w = await Dev.GetDataSourceTagsWithDeviceAsync(new() { Id = [b.Id], FieldName = "fHistory" });
        Assert.Equal((p[2], b.Id), (w.Items.Single().FiledId, w.Items[0].Device.Id));
        Task<PagedResultDto<DevicePropertyWithReatimeTagDto>> S(bool? unbound, string tag = null, int skip = 0) =>
            Dev.GetDataSourceTagsAsync(new GetDataSourceTagsWithDeviceRequestDto { OnlyUnBindTag = unbound, TagId = tag, SkipCount = skip });
        // Across the tenant, this overload yields only the String properties. Unbound gives B's
        // p[3], bound gives S1, and a TagId of "S" matches S1.
        Assert.Equal(p[3], (await S(true)).Items.Single().FiledId);
        Assert.Equal("S1", (await S(false)).Items.Single().TagId);
        Assert.Equal(a.Id, (await S(null, "S")).Items.Single().Device.Id);
        // Skipping one of the two String properties leaves one item, while TotalCount stays 2.
        var page = await S(null, skip: 1);
        Assert.Equal((2L, 1), (page.TotalCount, page.Items.Count));
    }

    [Fact]
    public async Task Tag_links_add_update_remove_in_one_store()
    {
        // The tags and tag-table templates come from stubs/data/db (rows without a tenant).
        using var _ = _app.SignIn();
        var (a, _, p) = await Seed();
        // Ids of seeded tags. Ordered by tag name below, pressure's link comes first.
        var (pressure, running) = (Guid.Parse("2c6d8e40-1a3b-4c5d-9e00-000000000001"), Guid.Parse("2c6d8e40-1a3b-4c5d-9e00-000000000002"));
        // Builds a tag extend property holding value v for one seeded template.
        DeviceDataSourceTagExtendPropertyDto Range(string v) => new() { Value = v, ExtendPropertyTemplateId = Guid.Parse("5d8f0a20-6c4b-4e3d-8f00-000000000001") };
        await Dev.AddDeviceDataSourceTagAsync(a.Id, [new() { DataSourceTagId = pressure, ExtendPropertys = [Range("red")] }, new() { DataSourceTagId = running }]);
        var links = (await Dev.GetDeviceToDataSourceTagListAsync(new() { DeviceId = a.Id, MaxResultCount = 9 })).Items.OrderBy(x => x.DataSourceTag.Name).ToList();
        Assert.Equal(["red", ""], links.Select(x => string.Join(",", x.ExtendPropertyTags.Select(e => e.Value))));
        Assert.Equal(running, (await Dev.GetDeviceToDataSourceTagListAsync(new() { DeviceId = a.Id, Filter = "Running" })).Items.Single().DataSourceTag.Id);
        // Four access points: A's imported A1 and S1 plus the two new links.
        Assert.Equal(4, (await Dev.GetRealtimeTagAccessPoint(a.Id)).Length);
        // links[1] is the running link; it is moved to pressure with value "blue", so both links
        // now point at pressure.
        await Dev.UpdateDataSourceTagAsync(links[1].Id, new() { DataSourceTagId = pressure, ExtendPropertys = [Range("blue")] });
        Assert.Equal(["blue", "red"], (await Dev.GetDeviceToDataSourceTagListAsync(new() { DeviceId = a.Id })).Items.Select(x => x.ExtendPropertyTags.Single().Value).Order());
        await Dev.RemoveDeviceDataSourceTag(links[0].Id);
        // After the pressure link is removed, both the tag-id list and the property list count 3.
        Assert.Equal(3, (await TagIds(a.Id)).Count);
        Assert.Equal(3, (await Dev.GetDeviceDataSourceTagsListAsync(new() { DeviceId = a.Id })).Items.Count);
        // An unknown model id gives an empty detail list.
        Assert.Empty((await Dev.GetDetailDevicePropertyListToDataSourceTag(new() { ExtendPropertyModelIds = [Guid.NewGuid()] })).Items);
        var withoutModel = new ExtendPropertyTemplate(Guid.NewGuid(), null, "Tag|" + a.Id, "备注", null);
        // ForeignTableName is set through reflection to tie the template to the device-tag table.
        // Since the template has no model, it still adds nothing to the unfiltered list below.
        typeof(ExtendPropertyTemplate).GetProperty(nameof(ExtendPropertyTemplate.ForeignTableName))!.SetValue(withoutModel, DeviceDataSourceTagConsts.FT_TABLE_NAME);
        await _app.Get<IExtendPropertyTemplateRepository>().InsertAsync(withoutModel);
        Assert.Empty((await Dev.GetDetailDevicePropertyListToDataSourceTag(new())).Items);
        // p[0] is a property id, neither a seeded tag nor a link id, so adding it as a tag or
        // updating it as a link is refused.
        await Assert.ThrowsAsync<UserFriendlyException>(() => Dev.AddDeviceDataSourceTagAsync(a.Id, [new() { DataSourceTagId = p[0] }]));
        await Assert.ThrowsAsync<UserFriendlyException>(() => Dev.UpdateDataSourceTagAsync(p[0], new()));
    }
}
