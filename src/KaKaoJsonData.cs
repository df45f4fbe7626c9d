/*
 * Serializable data shapes for user, friend-list and token JSON, plus two constant JSON strings
 * laid out in the same shape. KakaoFriendsList holds two arrays of KakaoJsonUser. MYINFO carries
 * one user object at its top level, so it maps onto KakaoJsonUser itself rather than onto the list
 * class. FRIENDSDATA is an object whose two arrays line up with KakaoFriendsList. No parsing
 * happens in these classes; they only declare public fields that a serializer can fill by name.
 */
using UnityEngine;
using System;


/// <summary>
/// Field names are spelled exactly as the keys in the JSON constants below, underscores included,
/// so a by-name mapping lines up; keys with no field here, such as status and hashed_talk_user_id,
/// have nowhere to land and are lost after mapping.
/// </summary>
[System.Serializable]
public class KakaoJsonUser
{
	public string nickname;
	/// <summary>
	/// May be an empty string: two of the sixteen FRIENDSDATA entries carry an empty
	/// profile_image_url, so code that loads an image from this value needs to check it first.
	/// </summary>
	public string profile_image_url;
	/// <summary>
	/// Declared long because the IDs in the JSON, such as 10000000000000001, have seventeen digits
	/// and exceed int's maximum of 2147483647.
	/// </summary>
	public long user_id;
	public bool message_blocked;
	/// <summary>
	/// Empty in every FRIENDSDATA entry and absent from MYINFO entirely, so the user object from
	/// MYINFO has no value for it.
	/// </summary>
	public string friend_nickname;
}
//--FriendsData
[System.Serializable]
public class KakaoFriendsList
{
	/// <summary>
	/// In FRIENDSDATA this array and friends_info list the same sixteen users in the same order, so
	/// code that merges the two arrays meets every user_id twice.
	/// </summary>
	public KakaoJsonUser[] app_friends_info;
	/// <summary>
	/// FRIENDSDATA reports friends_count 251 while holding sixteen entries here, and friends_count
	/// has no field in this class, so after mapping the array length is the only count left.
	/// </summary>
	public KakaoJsonUser[] friends_info;
}
//--Token
[System.Serializable]
public class KakaoToken
{ 
	/// <summary>
	/// Only the access token string is kept; any other key in a token reply has no field to go
	/// into.
	/// </summary>
	public string access_token;
}


/// <summary>
/// Holds two JSON strings written with escaped quotes, shaped to match KakaoJsonUser and
/// KakaoFriendsList.
/// </summary>
public class KAKAOTESTDATA
{
	
	/// <summary>
	/// One user object with status 10 at its top level; its user_id, 10000000000000000, again needs
	/// the long field, and its image URL is non-empty.
	/// </summary>
	public const string MYINFO = "{\"status\":10,\"user_id\":10000000000000000,\"nickname\":\"Player\",\"profile_image_url\":\"http://img.example/profile/me_110x110_c.jpg\",\"hashed_talk_user_id\":\"HASH00\",\"message_blocked\":false}";
	/// <summary>
	/// A friends reply whose app_friends_info and friends_info arrays are identical; every entry
	/// has message_blocked false, so a branch for blocked users is never reached with this data.
	/// </summary>
	public const string FRIENDSDATA = "{\"status\":0,\"friends_count\":251,\"app_friends_info\":[{\"user_id\":10000000000000001,\"nickname\":\"Friend01\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f01_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH01\"},{\"user_id\":10000000000000002,\"nickname\":\"Friend02\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f02_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH02\"},{\"user_id\":10000000000000003,\"nickname\":\"Friend03\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f03_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH03\"},{\"user_id\":10000000000000004,\"nickname\":\"Friend04\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f04_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH04\"},{\"user_id\":10000000000000005,\"nickname\":\"Friend05\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f05_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH05\"},{\"user_id\":10000000000000006,\"nickname\":\"Friend06\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f06_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH06\"},{\"user_id\":10000000000000007,\"nickname\":\"Friend07\",\"friend_nickname\":\"\",\"profile_image_url\":\"\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH07\"},{\"user_id\":10000000000000008,\"nickname\":\"Friend08\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f08_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH08\"},{\"user_id\":10000000000000009,\"nickname\":\"Friend09\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f09_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH09\"},{\"user_id\":10000000000000010,\"nickname\":\"Friend10\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f10_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH10\"},{\"user_id\":10000000000000011,\"nickname\":\"Friend11\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f11_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH11\"},{\"user_id\":10000000000000012,\"nickname\":\"Friend12\",\"friend_nickname\":\"\",\"profile_image_url\":\"\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH12\"},{\"user_id\":10000000000000013,\"nickname\":\"Friend13\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f13_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH13\"},{\"user_id\":10000000000000014,\"nickname\":\"Friend14\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f14_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH14\"},{\"user_id\":10000000000000015,\"nickname\":\"Friend15\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f15_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH15\"},{\"user_id\":10000000000000016,\"nickname\":\"Friend16\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f16_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH16\"}],\"friends_info\":[{\"user_id\":10000000000000001,\"nickname\":\"Friend01\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f01_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH01\"},{\"user_id\":10000000000000002,\"nickname\":\"Friend02\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f02_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH02\"},{\"user_id\":10000000000000003,\"nickname\":\"Friend03\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f03_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH03\"},{\"user_id\":10000000000000004,\"nickname\":\"Friend04\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f04_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH04\"},{\"user_id\":10000000000000005,\"nickname\":\"Friend05\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f05_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH05\"},{\"user_id\":10000000000000006,\"nickname\":\"Friend06\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f06_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH06\"},{\"user_id\":10000000000000007,\"nickname\":\"Friend07\",\"friend_nickname\":\"\",\"profile_image_url\":\"\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH07\"},{\"user_id\":10000000000000008,\"nickname\":\"Friend08\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f08_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH08\"},{\"user_id\":10000000000000009,\"nickname\":\"Friend09\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f09_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH09\"},{\"user_id\":10000000000000010,\"nickname\":\"Friend10\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f10_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH10\"},{\"user_id\":10000000000000011,\"nickname\":\"Friend11\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f11_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH11\"},{\"user_id\":10000000000000012,\"nickname\":\"Friend12\",\"friend_nickname\":\"\",\"profile_image_url\":\"\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH12\"},{\"user_id\":10000000000000013,\"nickname\":\"Friend13\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f13_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH13\"},{\"user_id\":10000000000000014,\"nickname\":\"Friend14\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f14_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH14\"},{\"user_id\":10000000000000015,\"nickname\":\"Friend15\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f15_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH15\"},{\"user_id\":10000000000000016,\"nickname\":\"Friend16\",\"friend_nickname\":\"\",\"profile_image_url\":\"http://img.example/profile/f16_110x110_c.jpg\",\"message_blocked\":false,\"hashed_talk_user_id\":\"HASH16\"}]}";
}
