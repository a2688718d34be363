// Likes or unlikes a list item through SharePoint's reputation script (reputation.js), then shows the
// item's new number of likes in LikeCount<linkID> and its state in LikeButton<linkID>.
function AELikePage(linkID, webUrl, listId, itemId)
{
	var button = document.getElementById('LikeButton' + linkID);
	var like = button.innerHTML != 'Unlike';

	SP.SOD.executeFunc('sp.js', 'SP.ClientContext', function ()
	{
		SP.SOD.executeFunc('reputation.js', 'Microsoft.Office.Server.ReputationModel.Reputation', function ()
		{
			var context = new SP.ClientContext(webUrl);
			Microsoft.Office.Server.ReputationModel.Reputation.setLike(context, listId, itemId, like);

			var item = context.get_web().get_lists().getById(listId).getItemById(itemId);
			context.load(item, 'LikesCount');
			context.executeQueryAsync(function ()
			{
				document.getElementById('LikeCount' + linkID).innerHTML = item.get_item('LikesCount') || 0;
				button.innerHTML = like ? 'Unlike' : 'Like';
			},
			function (sender, args)
			{
				alert('Like Error: ' + args.get_message());
			});
		});
	});
}
