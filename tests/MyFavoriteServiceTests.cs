using System.Text.Json.Nodes;
using GALREVAN.PersonalizationService.Business.MyFavorite;
using GALREVAN.PersonalizationService.Entities;
using GALREVAN.PersonalizationService.Models.MyFavorite;

namespace GALREVAN.PersonalizationService.Tests;

public class MyFavoriteServiceTests
{
    private readonly Guid _app = Guid.NewGuid();
    private readonly Guid _actor = Guid.NewGuid();

    private static IMyFavoriteService Service() => TestHost.Service<IMyFavoriteService>();

    private Task<MyFavoriteEntity> Save(string name, Guid ownerId, string ownerUsername, string? relatedId = null)
        => Service().SaveAsync(_app, new MyFavoriteEntity
        {
            Name = name, LinkUrl = $"https://{name}.example", OwnerId = ownerId, OwnerUsername = ownerUsername,
            RelatedObjs = relatedId == null ? null : new JsonArray(new JsonObject { ["id"] = relatedId })
        }, _actor);

    [Fact]
    public async Task SaveInsertsThenUpdatesOnlyTheCopiedFields()
    {
        var saved = await Service().SaveAsync(_app, new MyFavoriteEntity { Name = "docs", Description = "old" }, _actor);
        Assert.NotEqual(Guid.Empty, saved.Id);
        var stored = await Service().FindAsync(_app, saved.Id);
        Assert.Equal((_app, _actor, _actor), (stored.ApplicationId, stored.CreatedByUserId, stored.LastModifiedByUserId));
        Assert.InRange(stored.CreatedOnDate, DateTime.Now.AddMinutes(-1), DateTime.Now);

        var editor = Guid.NewGuid();
        await Service().SaveAsync(_app, new MyFavoriteEntity { Id = saved.Id, Name = "guide", Description = "new", LabelsObjs = ["work"] }, editor);
        var updated = await Service().FindAsync(_app, saved.Id);
        Assert.Equal(("guide", "new", "[\"work\"]"), (updated.Name, updated.Description, updated.LabelsJson));
        Assert.Equal((_actor, editor, stored.CreatedOnDate), (updated.CreatedByUserId, updated.LastModifiedByUserId, updated.CreatedOnDate));
    }

    [Fact]
    public async Task GetAllFiltersSortsAndPages()
    {
        var owner = Guid.NewGuid();
        await Save("alpha", owner, "ann", relatedId: "r-1");
        var between = DateTime.Now;
        var beta = await Save("beta", Guid.NewGuid(), "bob");
        await Save("gamma", Guid.NewGuid(), "cid");
        await Service().SaveAsync(Guid.NewGuid(), new MyFavoriteEntity { Name = "alpha" }, _actor);

        async Task<string[]> Names(MyFavoriteQueryModel query)
            => (await Service().GetAllAsync(_app, query)).Items.Select(x => x.Name).ToArray();

        var query = new MyFavoriteQueryModel();
        var page = await Service().GetAllAsync(_app, query);
        Assert.Equal((20, 1, 3), (query.PageSize, query.CurrentPage, page.TotalCount));
        Assert.Equal(["gamma", "beta", "alpha"], page.Items.Select(x => x.Name));
        Assert.Equal(["beta", "alpha"], await Names(new() { ListTextSearch = ["alpha", "beta"] }));
        Assert.Equal(["beta"], await Names(new() { ListTextSearch = ["alpha", "beta"], FullTextSearch = "bob" }));
        Assert.Equal(["alpha"], await Names(new() { OwnerId = owner.ToString() }));
        Assert.Equal(3, (await Names(new() { OwnerId = "not a guid" })).Length);
        Assert.Equal(["alpha"], await Names(new() { OwnerUsername = "an" }));
        Assert.Equal(["beta"], await Names(new() { LinkUrl = beta.LinkUrl }));
        Assert.Empty(await Names(new() { LinkUrl = "https://beta" }));
        Assert.Equal(["alpha"], await Names(new() { RelatedObjId = "r-1" }));
        Assert.Equal(["alpha"], await Names(new() { CreatedOnDateTo = between }));
        Assert.Equal(["gamma", "beta"], await Names(new() { CreatedOnDateFrom = between }));
        Assert.Equal(["alpha", "beta", "gamma"], await Names(new() { Sort = "+OwnerUsername,-Name" }));
        var lastPage = await Service().GetAllAsync(_app, new() { Sort = "-Name", PageSize = 2, CurrentPage = 2 });
        Assert.Equal((3, "alpha"), (lastPage.TotalCount, lastPage.Items.Single().Name));
    }

    [Fact]
    public async Task FindsByIdAndByLink()
    {
        var owner = Guid.NewGuid();
        var saved = await Save("link", owner, "ann");
        Assert.Equal(saved.Id, (await Service().FindAsync(_app, saved.Id)).Id);
        Assert.Null(await Service().FindAsync(Guid.NewGuid(), saved.Id));
        Assert.Equal(saved.Id, (await Service().FindByLinkAsync(_app, saved.LinkUrl!)).Id);
        Assert.Null(await Service().FindByLinkAsync(Guid.NewGuid(), saved.LinkUrl!));
        Assert.Equal(saved.Id, (await Service().FindByLinkAsync(_app, saved.LinkUrl!, owner)).Id);
        Assert.Null(await Service().FindByLinkAsync(_app, saved.LinkUrl!, Guid.NewGuid()));
    }

    [Fact]
    public async Task DeletesOneAndMany()
    {
        var missing = await Assert.ThrowsAsync<ArgumentException>(() => Service().DeleteAsync(_app, Guid.NewGuid()));
        Assert.Equal(IMyFavoriteService.Message_FavoriteNotFound, missing.Message);

        var one = await Save("one", _actor, "ann");
        var two = await Save("two", _actor, "ann");
        var three = await Save("three", _actor, "ann");
        Assert.Equal(one.Id, (await Service().DeleteAsync(_app, one.Id)).Id);
        Assert.Null(await Service().FindAsync(_app, one.Id));
        var removed = await Service().DeleteManyAsync(_app, [one.Id, two.Id, three.Id, Guid.NewGuid()]);
        Assert.Equal(new[] { two.Id, three.Id }.Order(), removed.Order());
        Assert.Equal(0, (await Service().GetAllAsync(_app, new())).TotalCount);
    }
}
