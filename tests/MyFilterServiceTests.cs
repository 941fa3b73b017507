using GALREVAN.PersonalizationService.Business.MyFilter;
using GALREVAN.PersonalizationService.Entities;
using GALREVAN.PersonalizationService.Models.MyFilter;

namespace GALREVAN.PersonalizationService.Tests;

public class MyFilterServiceTests
{
    private readonly Guid _app = Guid.NewGuid();
    private readonly Guid _actor = Guid.NewGuid();

    private static IMyFilterService Service() => TestHost.Service<IMyFilterService>();

    private Task<MyFilterEntity> Save(string code, bool isDefault = false, string filterObject = "tasks", Guid? actorId = null)
        => Service().SaveAsync(_app, new MyFilterEntity { Name = $"{code} filter", Code = code, FilterObject = filterObject, IsDefault = isDefault }, actorId ?? _actor);

    private async Task<string[]> DefaultCodes(Guid actorId)
        => (await Service().FindByFilterObjectAsync(_app, "tasks")).Where(x => x.IsDefault && x.CreatedByUserId == actorId).Select(x => x.Code).ToArray();

    [Fact]
    public async Task SavesOneAndManyWithUniqueCodesAndOneDefault()
    {
        var other = Guid.NewGuid();
        var first = await Save("mine", isDefault: true);
        await Save("mine", isDefault: true, actorId: other);
        var taken = await Assert.ThrowsAsync<ArgumentException>(() => Save("mine"));
        Assert.Equal(IMyFilterService.Message_MyFilterCostExists, taken.Message);

        await Service().SaveAsync(_app, new MyFilterEntity { Id = first.Id, Name = "renamed", Code = "mine", FilterObject = "tasks", FilterJson = "{}" }, _actor);
        var updated = await Service().FindAsync(_app, first.Id);
        Assert.Equal(("renamed", "{}", false, _actor), (updated.Name, updated.FilterJson, updated.IsDefault, updated.CreatedByUserId));

        var many = await Service().SaveAsync(_app, [
            new MyFilterEntity { Code = "a", FilterObject = "tasks", IsDefault = true },
            new MyFilterEntity { Code = "b", FilterObject = "tasks", IsDefault = true },
            new MyFilterEntity { Code = "c", FilterObject = "links", IsDefault = true }], _actor);
        Assert.Equal(3, many.Count());
        Assert.Equal(["b"], await DefaultCodes(_actor));
        Assert.Equal(["mine"], await DefaultCodes(other));
    }

    [Fact]
    public async Task ListsAndFinds()
    {
        var open = await Save("open");
        await Save("closed");
        await Save("recent", filterObject: "links");

        var query = new MyFilterQueryModel();
        var page = await Service().GetAllAsync(_app, query);
        Assert.Equal((20, 1, 3, "recent"), (query.PageSize, query.CurrentPage, page.TotalCount, page.Items[0].Code));
        Assert.Equal(["open"], (await Service().GetAllAsync(_app, new() { FullTextSearch = "OPE" })).Items.Select(x => x.Code));
        Assert.Equal(["closed", "open"], (await Service().GetAllAsync(_app, new() { FilterObject = "tasks", Sort = "Code" })).Items.Select(x => x.Code));
        Assert.Equal("open", (await Service().FindAsync(_app, open.Id)).Code);
        Assert.Equal(2, (await Service().FindByFilterObjectAsync(_app, "tasks")).Count());
        Assert.Equal(open.Id, (await Service().FindByCodeAsync(_app, "open", _actor)).Id);
        Assert.Null(await Service().FindByCodeAsync(_app, "open", Guid.NewGuid()));
        Assert.False(await Service().IsCodeAvailable(_app, "open", null, _actor));
        Assert.True(await Service().IsCodeAvailable(_app, "open", open.Id, _actor));
        Assert.True(await Service().IsCodeAvailable(_app, "open", null, Guid.NewGuid()));
    }

    [Fact]
    public async Task MarksTheDefaultForAFilterObject()
    {
        var first = await Save("first", isDefault: true);
        var second = await Save("second");
        Assert.Equal(second.Id, (await Service().UpdateIsDefaultMyFilter(_app, "tasks", second.Id, _actor))!.Id);
        Assert.Equal(["second"], await DefaultCodes(_actor));
        Assert.Null(await Service().UpdateIsDefaultMyFilter(_app, "links", first.Id, _actor));
        Assert.Null(await Service().UpdateIsDefaultMyFilter(_app, "tasks", Guid.NewGuid(), _actor));
    }

    [Fact]
    public async Task DeletesOneAndMany()
    {
        var missing = await Assert.ThrowsAsync<ArgumentException>(() => Service().DeleteAsync(_app, Guid.NewGuid()));
        Assert.Equal(IMyFilterService.Message_MyFilterNotFound, missing.Message);

        var one = await Save("one");
        var two = await Save("two");
        Assert.Equal(one.Id, (await Service().DeleteAsync(_app, one.Id))!.Id);
        Assert.Null(await Service().FindAsync(_app, one.Id));
        Assert.Equal([two.Id], await Service().DeleteAsync(_app, [one.Id, two.Id]));
    }
}
