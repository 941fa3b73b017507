/*
 * Exercises ITodoTaskService against the shared PostgreSQL provider, covering insert and update,
 * filtered and paged listing, lookup, and deletion. Every call resolves the service in a new
 * scope, so a read after a write comes from the database, not from an entity that is already being
 * tracked. Queries are limited to one application id, and each test gets a fresh one, so rows from
 * other tests never show up.
 */
using System.Text.Json.Nodes;
using GALREVAN.PersonalizationService.Business.TodoTask;
using GALREVAN.PersonalizationService.Entities;
using GALREVAN.PersonalizationService.Models.TodoTask;

namespace GALREVAN.PersonalizationService.Tests;

public class TodoTaskServiceTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets a fresh application id and
    /// actor.
    /// </summary>
    private readonly Guid _app = Guid.NewGuid();
    private readonly Guid _actor = Guid.NewGuid();

    private static ITodoTaskService Service() => TestHost.Service<ITodoTaskService>();

    /// <summary>
    /// ownerId defaults to Guid.Empty, and a single label becomes a one-item LabelsObjs list.
    /// </summary>
    private Task<TodoTaskEntity> Save(string name, string? description = null, string? label = null, bool pinned = false, Guid ownerId = default)
        => Service().SaveAsync(_app, new TodoTaskEntity
        {
            Name = name, Description = description, LabelsObjs = label == null ? null : [label], IsPinned = pinned, OwnerId = ownerId
        }, _actor);

    [Fact]
    public async Task SaveInsertsThenUpdates()
    {
        var saved = await Save("draft", "first");
        var stored = await Service().FindAsync(_app, saved.Id);
        // An insert stamps the application id and the acting user as creator.
        Assert.Equal(("draft", _app, _actor), (stored.Name, stored.ApplicationId, stored.CreatedByUserId));

        var editor = Guid.NewGuid();
        var due = new DateTime(2030, 1, 2, 3, 4, 5);
        // Reusing saved.Id turns the save into an update, made by a different user.
        await Service().SaveAsync(_app, new TodoTaskEntity
        {
            Id = saved.Id, Name = "final", Description = "second", DueDate = due, IsDone = true, IsPinned = true, Order = 4,
            LabelsObjs = ["work"], ACLObject = new JsonObject { ["read"] = "all" }
        }, editor);
        var updated = await Service().FindAsync(_app, saved.Id);
        Assert.Equal(("final", "second", due, true, true, 4), (updated.Name, updated.Description, updated.DueDate, updated.IsDone, updated.IsPinned, updated.Order));
        // LabelsObjs is stored as the JSON text ["work"], and ACLObject round-trips as a JSON
        // object.
        Assert.Equal(("[\"work\"]", "all"), (updated.LabelsJson, (string?)updated.ACLObject!["read"]));
        // An update keeps the creator and creation date and records only the editor.
        Assert.Equal((_actor, editor, stored.CreatedOnDate), (updated.CreatedByUserId, updated.LastModifiedByUserId, updated.CreatedOnDate));
    }

    [Fact]
    public async Task GetAllFiltersAndPutsPinnedFirst()
    {
        var owner = Guid.NewGuid();
        await Save("buy milk", label: "home", ownerId: owner);
        await Save("write report", "quarterly", "Work", pinned: true);
        await Save("call bob", label: "work", ownerId: owner);

        async Task<string[]> Names(TodoTaskQueryModel query)
            => (await Service().GetAllAsync(_app, query)).Items.Select(x => x.Name).ToArray();

        var query = new TodoTaskQueryModel();
        // The pinned task comes first, then the later-saved "call bob" before "buy milk".
        Assert.Equal(["write report", "call bob", "buy milk"], await Names(query));
        // GetAllAsync writes the defaults, page size 20 and page 1, back into the query it is
        // given.
        Assert.Equal((20, 1), (query.PageSize, query.CurrentPage));
        // Label matching ignores case and any listed label is enough; "none" matches nothing.
        // Order() sorts the names, since their order isn't being tested here.
        Assert.Equal(["call bob", "write report"], (await Names(new() { Labels = ["WORK", "none"] })).Order());
        // Terms match the name or the description, ignoring case; "quarterly" hits only a
        // description.
        Assert.Equal(["buy milk", "write report"], (await Names(new() { ListTextSearch = ["MILK", "quarterly"] })).Order());
        Assert.Equal(["call bob"], await Names(new() { FullTextSearch = "Call" }));
        Assert.Equal(["buy milk", "call bob"], (await Names(new() { OwnerId = owner })).Order());
        // Pinned tasks stay ahead even when sorting by name.
        Assert.Equal(["write report", "buy milk", "call bob"], await Names(new() { Sort = "Name" }));
        // Page 2 with size 2 holds only the third name, while TotalCount still counts all 3
        // matches.
        var page = await Service().GetAllAsync(_app, new() { Sort = "Name", PageSize = 2, CurrentPage = 2 });
        Assert.Equal((3, "call bob"), (page.TotalCount, page.Items.Single().Name));
    }

    [Fact]
    public async Task FindsAndDeletes()
    {
        // Deleting an unknown id throws, with the message constant from the interface.
        var missing = await Assert.ThrowsAsync<ArgumentException>(() => Service().DeleteAsync(_app, Guid.NewGuid()));
        Assert.Equal(ITodoTaskService.Message_TodoTaskNotFound, missing.Message);

        var one = await Save("one");
        var two = await Save("two");
        Assert.Equal("one", (await Service().FindAsync(_app, one.Id)).Name);
        // The same id under another application is not found.
        Assert.Null(await Service().FindAsync(Guid.NewGuid(), one.Id));
        Assert.Equal(one.Id, (await Service().DeleteAsync(_app, one.Id))!.Id);
        Assert.Null(await Service().FindAsync(_app, one.Id));
        // DeleteManyAsync returns only the ids it actually removed, and "one" is already gone.
        Assert.Equal([two.Id], await Service().DeleteManyAsync(_app, [one.Id, two.Id]));
    }
}
