/*
 * Client-side game model that merges server game data, keeps tracing and CDN descriptors, and
 * caches itself in local settings. Update fills every versioned part from the incoming game, the
 * current value or an empty default, and applies tracing settings. GetEntityVersions reports the
 * versions held. Payment calls go through the product store service. Products fetched by
 * GetPaymentProducts are cached so a later successful PerformPayment can extend the user's ad-free
 * time.
 */
namespace Drarorel.Data {
	using Drarorel.Collections;
	using Drarorel.Core;
	using Drarorel.Multiplayer;
	using Drarorel.Multiplayer.Games;
	using Drarorel.Multiplayer.Payments;
	using Drarorel.Multiplayer.Payments.Results;
	using Drarorel.Multiplayer.Servers;
	using Drarorel.Multiplayer.Users;
	using Drarorel.Runtime;
	using Drarorel.Runtime.Services;
	using Drarorel.Serialization;
	using Drarorel.Tracing;
	using Drarorel.Utilities;
	using System;
	using Diagnostics = Drarorel.Diagnostics;
	using Services = Multiplayer.Payments.Services;

	public class ClientGame<TProfile, TProduct, TTrophy> : GameModel<TProfile, TProduct, TTrophy>, IClientGame
			where TProfile : ISerializable, new()
			where TProduct : GameProduct, new()
			where TTrophy : GameTrophy, new() {

		private Collection<PayableProduct> payableProducts;

		public ClientGame() { }

		GameSetting IClientGame.Setting {
			get { return Setting; }
		}

		protected internal virtual bool Update(ClientGame<TProfile, TProduct, TTrophy> game) {
			// Returns false only for a null argument. Every later step runs for any non-null game.
			if (game == null)
				return false;

			// fallback and base values
			this.Merge(game, CustomTable.Empty);

			// Each versioned part takes the incoming value, else the current one, else an empty
			// version-0 placeholder, so none of these fields is null afterwards. A missing cdn
			// falls back to a descriptor named "default" whose URI comes from the cdn.uri config
			// entry.
			this.actions = game.actions ?? actions ?? new TableVersionedContent<short, GameAction>("actions", 0, null);
			this.profile = game.profile ?? profile ?? new VersionedContent<TProfile>("profile", 0, default(TProfile));
			this.setting = game.setting ?? setting ?? new VersionedContent<GameSetting>("setting", 0, null);
			this.trace = game.trace ?? trace ?? new VersionedContent<TraceDescriptor>("trace", 0, null);
			this.cdn = game.cdn ?? cdn ?? new VersionedContent<CdnDescriptor>(
				"cdn", 0, new CdnDescriptor("default", ConfigUtil.GetString("cdn.uri", "http://cz.static.content.example"), true, null));
			this.trophies = game.trophies ?? trophies ?? new TableVersionedContent<short, TTrophy>("trophies", 0, null);
			this.products = game.products ?? products ?? new TableVersionedContent<short, TProduct>("products", 0, null);

			// A trace version without content is reset to 0, so GetEntityVersions reports it as
			// version 0.
			if (trace.Version > 0 && trace.Value == null)
				trace.Version = 0;

			if (trace.Value != null)
				Diagnostics.Logger.UpdateTracingDescriptor(trace.Value);

			// Fallback tracing is switched on by default and is turned off only by a false
			// tracingFallback.enabled setting. The URL is replaced only by a non-empty
			// tracingFallback.url; otherwise the earlier URL stays.
			Net.Servers.Server.tracingFallbackEnabled = true;
			if (setting != null && setting.Value != null && CustomTable.IsNotNullOrEmpty(setting.Value.Value)) {
				Net.Servers.Server.tracingFallbackEnabled = setting.Value.Value.GetBoolean("tracingFallback.enabled", true);
				string fallbackUrl = setting.Value.Value.GetString("tracingFallback.url", null);

				if (StringUtil.IsNotNullOrEmpty(fallbackUrl)) {
					Net.Servers.Server.tracingFallbackUrl = fallbackUrl;
				}
			}

			return true;
		}

		protected internal bool Update(VersionedContent<TraceDescriptor> trace) {
			// Content without a value is rejected and the current trace is kept.
			if (trace == null || trace.Value == null)
				return false;

			this.trace = trace;

			return true;
		}

		protected internal bool Update(VersionedContent<CdnDescriptor> cdn) {
			// Same rule as the trace overload: null or value-less CDN content is ignored.
			if (cdn == null || cdn.Value == null)
				return false;

			this.cdn = cdn;

			return true;
		}

		public void Save() {
			// Stores this instance in local settings under the SDK_Cache section, with
			// CACHE_KEY_GAME as its key.
			Drarorel.Context.ContextContainer.LocalSettings.Add("SDK_Cache", CACHE_KEY_GAME, this);
		}
		/// <summary>
		/// Prepared for quering products available.
		/// Defines the query properties and calls IProductStoreService.GetProducts()
		/// </summary>
		public void GetPaymentProducts(string[] productGroups, CompletionHandler<Collection<PayableProduct>> handler, string domain = null
				, string countryAlpha3 = null, string currency = null, string deal = null, string productID = null) {
			// Filters passed to the store service. Any of them may be null.
			var properties = new CustomTable {
				{ "domain", domain }
				, { "country", countryAlpha3 }
				, { "currency", currency }
				, { "deal", deal }
				, { "productID", productID }
			};

			using (var services = ServiceProvider.Get<Services.IProductStoreService>()) {
				services.SetExecutionMode(true);
				// Successful results are cached in payableProducts, which UpdateAdFreeTime later
				// searches. The caller's handler receives every result, errors included, and
				// exceptions it throws are logged, not rethrown.
				services.GetProducts(productGroups, properties, delegate(CompletionArgs<Collection<PayableProduct>> args) {
					if (!args.HasError) {
						this.payableProducts = args.Result;
					}

					if (handler != null) {
						try {
							handler(args);
						}
						catch (Exception ex) {
							Diagnostics.Logger.WriteError(ex, "ClientGame.GetPaymentProducts", "Error executing GetPaymentProducts handler!");
						}
					}
				});
			}
		}

		public void PerformPayment(string product, string paymentChannel, Payment.PerformPaymentProperties props
				, CompletionHandler<PaymentPerformResult> handler) {
			// Without properties, a test payment with a fixed amount and currency is performed.
			props = props ?? new Payment.PerformPaymentProperties(isTest: true, currency: "CZK", paidAmount: 1.23F
				, paymentInfo: "NEED RECEIPT");

			using (var client = ServiceProvider.Get<Services.IProductStoreService>()) {
				client.Perform(paymentChannel, null, props, delegate(CompletionArgs<PaymentPerformResult> args) {
					// Ad-free time is granted only when both the call and the returned result
					// report no error.
					if (!args.HasError && args.Result != null && !args.Result.HasError) {
						UpdateAdFreeTime(product);
					}

					if (handler != null) {
						try {
							handler(args);
						}
						catch (Exception ex) {
							Diagnostics.Logger.WriteError(ex, "ClientGame.PerformPayment", "Error executing PerformPayment handler!");
						}
					}
				});
			}
		}

		public Collection<TGameProduct> GetProducts<TGameProduct>() where TGameProduct : GameProduct, new() {
			// The cast goes through object so the as-cast compiles for any type argument. The
			// result is null when Products is not a Collection<TGameProduct>.
			return (object)this.Products as Collection<TGameProduct>;
		}

		protected internal virtual Collection<ContentVersion> GetEntityVersions() {
			// Collects a key/version pair for each non-null content part in fixed order, then lets
			// subclasses append theirs through FillEntityVersions.
			Collection<ContentVersion> result = new Collection<ContentVersion>();

			AddEntityVersionItem<TProfile>(result, this.profile);
			AddEntityVersionItem<GameSetting>(result, this.setting);
			AddEntityVersionItem<TraceDescriptor>(result, this.trace);
			AddEntityVersionItem<CdnDescriptor>(result, this.cdn);
			AddEntityVersionItem<ReadOnlyCollection<TTrophy>>(result, this.trophies);
			AddEntityVersionItem<ReadOnlyCollection<TProduct>>(result, this.products);
			AddEntityVersionItem<ReadOnlyCollection<GameAction>>(result, this.actions);

			FillEntityVersions(result);

			return result;
		}

		protected virtual void FillEntityVersions(Collection<ContentVersion> result) {
		}

		protected void AddEntityVersionItem<T>(Collection<ContentVersion> collection, VersionedContent<T> item)
				where T : ISerializable, new() {
			if (item != null) {
				collection.Add(new ContentVersion(item.Key, item.Version));
			}
		}

		private void UpdateAdFreeTime(string product) {
			// Only the first cached product that matches on ApplicationManager.Key + "." + its key
			// and has a non-zero AdFreeTime is applied. Without cached products nothing changes.
			if (payableProducts != null) {
				for (int productIndex = 0; productIndex < payableProducts.Count; productIndex++) {
					//Update AdFreeTime in local profile
					//@see BINMAN-877
					if (StringUtil.IsEquals(ApplicationManager.Key + "." + payableProducts[productIndex].Key, product, true)
							&& payableProducts[productIndex].AdFreeTime != TimeSpan.Zero) {
						UserModel user = Context.ContextContainer.GetGameContext<Context.Game.IGameContextMultiplayer>().GetUser
							<UserModel>();

						if (user != null) {
							user.ProfilePrivate.PaidTime = DateTime.UtcNow;
							// An expired ad-free period restarts from now, while an active one is
							// extended: buying 7 days with 2 days left gives 9 days.
							if (user.ProfilePrivate.AdFreeTime <= DateTime.UtcNow) {
								user.ProfilePrivate.AdFreeTime = DateTime.UtcNow.Add(payableProducts[productIndex].AdFreeTime);
							}
							else {
								user.ProfilePrivate.AdFreeTime = user.ProfilePrivate.AdFreeTime.Add(payableProducts[productIndex].AdFreeTime);
							}
						}

						//leave "productIndex" loop
						productIndex = payableProducts.Count;
					}
				}
			}
		}
	}
}
