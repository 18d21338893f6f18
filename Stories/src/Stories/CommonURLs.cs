/*
 * Builds a chapter banner image address as base + bookId + "/" + chapterBannerId + ".png",
 * inserting both ids as given.
 */
using UnityEngine;

namespace Stories
{
public class CommonURLs
{
	public const string CHAPTER_IMG_URL_BASE = "https://storage.googleapis.com/assets.stories.example/books/chapterImages/";

	public static string GetChapterImageUrl(string bookId, string chapterBannerId)
	{
		return CHAPTER_IMG_URL_BASE+bookId+"/"+chapterBannerId+".png";
	}

}
}
