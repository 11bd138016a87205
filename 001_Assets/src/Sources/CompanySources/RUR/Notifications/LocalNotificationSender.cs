/*
 * Persistent single instance that turns game-data events into local notifications. In Start it
 * walks the configured NotificationCollection and subscribes to a game-data event only for each
 * type the collection contains, so types that are not configured never fire. Each handler looks up
 * its NotificationInfo and passes it to the collection's Send. The healing and cover handlers
 * first check that no work remains, so the player gets one notice per batch. Start relies on
 * GameData.Get() already being set up.
 */
using UnityEngine;

namespace Our
{
	public class LocalNotificationSender : MonoBehaviour
	{
		private const string TAG = "LocalNotificationSender: ";
		private static LocalNotificationSender _instance;

		[SerializeField]
		protected NotificationCollection notifications; 

		public static LocalNotificationSender Get()
		{
			return _instance;
		}

		private void Awake()
		{
			// Destroy takes effect at the end of the frame, so the duplicate's Start never runs
			// and never subscribes.
			if (_instance != null)
			{
				Debug.LogError(TAG + "Object already exists");
				Destroy(gameObject);
				return;
			}
			else
			{
				_instance = this;
				DontDestroyOnLoad(gameObject);
			}
		}

		private void Start()
		{
			// A type listed twice in the collection subscribes its handler twice, so that
			// notification is sent twice.
			foreach (NotificationInfo notification in notifications.Notifications)
			{
				switch (notification.type)
				{
					case NotificationType.AllSoldiersHealed:
						GameData.Get().HospitalDataHandler._OnSoldierFinishedHealing += OnSoldierFinishedHealing;
						break;
					case NotificationType.BuildingUpgradeOrConstructionCompleted:
						// Covers only the building handlers that exist when Start runs; handlers
						// added later are not watched.
						for (int i = 0; i < GameData.Get().GetBuildingDataHandlersCount(); i++)
						{
							BuildingDataHandlerBase handler = GameData.Get().GetBuildingDataHandler(i);
							handler._OnBuildingLevelChanged += OnBuildingLevelChanged;
						}
						break;

					case NotificationType.AllCoverConstructionsFinished:
						GameData.Get().CoverBuildingDataHandler._OnFinishedCreatingCover += OnFinishedCreatingCover;
						break;
					case NotificationType.ScrapYardMissionCompleted:
						GameData.Get().ScrapyardDataHandler._OnScoutMissionFinished += OnScoutMissionFinished;
						break;
					case NotificationType.ScrapYardResourceIsFull:
						GameData.Get().ScrapyardDataHandler._OnResourceGenerationFinished += OnResourceGenerationFinished;
						break;
				}
			}
		}

		private void OnBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
			// The looked-up entry is the shared one in the asset. FormatText stores the filled
			// text on it, for example the building ID and level 3, and that text stays until it is
			// formatted again.
			NotificationInfo info = notifications.GetNotification(NotificationType.BuildingUpgradeOrConstructionCompleted);
			info.FormatText(building.GameDataTypeID, newBuildingLevel);
			notifications.Send(info);
		}

		private void OnResourceGenerationFinished()
		{
			SendNotification(NotificationType.ScrapYardResourceIsFull);
		}

		private void OnScoutMissionFinished(int ongoingMissionSlotIndex)
		{
			SendNotification(NotificationType.ScrapYardMissionCompleted);
		}

		private void OnFinishedCreatingCover(int slotIndex, CoverDataHandlerBase coverDataHandler)
		{
			// Fires on each finished cover, but only sends once the cover building reports it is
			// no longer creating any.
			if (!GameData.Get().CoverBuildingDataHandler.IsCreatingCovers())
			{
				SendNotification(NotificationType.AllCoverConstructionsFinished);
			}
		}

		private void OnSoldierFinishedHealing(int bedIndex, string soldierGameDataTypeID)
		{
			bool isHealingSoldiers = GameData.Get().HospitalDataHandler.IsHealingSoldiers();
			if (!isHealingSoldiers)
			{
				SendNotification(NotificationType.AllSoldiersHealed);
			}
		}

		/// <summary>
		/// The type must exist in the collection; GetNotification gives null otherwise, and Send
		/// then fails when it reads the entry.
		/// </summary>
		public void SendNotification(NotificationType nt)
		{
			NotificationInfo nd = notifications.GetNotification(nt);
			notifications.Send(nd);
		}
	}
}
