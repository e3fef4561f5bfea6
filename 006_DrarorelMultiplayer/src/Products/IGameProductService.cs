/*
 * Extends IProductService with CombineCues, which takes source and destination cue ids and yields
 * a UserProduct, and GameProductService implements it by a remote call.
 */
using System;

using Drarorel.Multiplayer.Users;

using Drarorel.Multiplayer.Products.Services;

using Drarorel.Runtime.Services;

using Drarorel.Collections;

using Drarorel.Multiplayer.Products.Results;



namespace Drarorel.Multiplayer.Products

{

	public interface IGameProductService : IProductService

	{

		UserProduct CombineCues(System.Int64 sourceCueUPID, System.Int64 destinationCueUPID, CompletionHandler<UserProduct> completionHandler = null);

	}

}
