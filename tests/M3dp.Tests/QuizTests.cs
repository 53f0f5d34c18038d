/*
 * These tests click through the quiz on frame 16 and the repair exercise on frame 15. They check
 * the content frame, the state from Viewer.States, the progress label and the alerts. Answer opens
 * the answer pie, picks a text and waits Player.SettleFrames so the next content has loaded, and
 * Repair walks category then action. Two tests edit the manual so a question names a missing
 * frame, and require that nothing throws.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The quiz of the MarketUtil sample (frame 16, content frames 30 and 31) and the troubleshooting exercise of
// frame 15 (Breaker_Rotate: actions 1 and 2 clear the fault, 3 does not).
public class QuizTests
{
	/// <summary>
	/// Text of the quiz progress label, such as "1 / 2".
	/// </summary>
	static string Progress()
	{
		return Viewer.Find(c => c.Style == "qcm-progress-label").Text;
	}

	static void Answer(string text)
	{
		Viewer.Click(Viewer.Styled("pie-menu-qcm-button"));
		Viewer.Click(Viewer.Button(text));
		Player.Frames(Player.SettleFrames);
	}

	static void Repair(string category, string action)
	{
		Viewer.Click(Viewer.Styled("pie-menu-repair-button"));
		Viewer.Click(Viewer.Button(category));
		Viewer.Click(Viewer.Button(action));
	}

	[Fact]
	public void TheQuizFrameLoadsTheFirstQuestionsContentAndItsAnswerPie()
	{
		MyController controller = Viewer.OpenPage(16);

		Assert.Equal(30, controller.model.qcm.currentContent.id);
		// Question 1 shows content frame 30 in the rotate state. Question 2's frame 31 is shown in
		// the image panel state.
		Assert.Same(StateManager.stateRotate, Viewer.States(controller).state);
		Assert.Equal("1 / 2", Progress());

		Viewer.Click(Viewer.Styled("pie-menu-qcm-button"));
		Assert.True(controller.model.pieMenu.answer.isOpen);
		Assert.NotNull(Viewer.Button("Answers"));
		Assert.NotNull(Viewer.Button("Open the breaker"));
		Assert.NotNull(Viewer.Button("Restart the engine"));
		// Only the current question's answers are offered.
		Assert.Null(Viewer.Button("Isolate the circuit"));
	}

	[Fact]
	public void AnswersAreCountedAndContinueLeavesTheQuiz()
	{
		MyController controller = Viewer.OpenPage(16);

		Answer("Open the breaker");
		Assert.Equal(31, controller.model.qcm.currentContent.id);
		Assert.Same(StateManager.stateImagePannel, Viewer.States(controller).state);
		Assert.Equal("2 / 2", Progress());

		// One right and one wrong answer give a score of 1 / 2. Continue then returns to frame 1
		// in the cover state.
		Answer("Low pressure");
		Assert.True(Viewer.Shows("Quiz finished. Score: 1 / 2"));

		Viewer.Click(Viewer.Button("Continue"));
		Player.Frames(Player.SettleFrames);
		Assert.Equal(1, controller.model.m3dp.getCurrentFrame().id);
		Assert.Same(StateManager.stateCover, Viewer.States(controller).state);
	}

	[Fact]
	public void RestartTakesTheQuizAgainFromTheFirstQuestion()
	{
		MyController controller = Viewer.OpenPage(16);
		Answer("Open the breaker");
		Answer("Normal pressure");
		Assert.True(Viewer.Shows("Score: 2 / 2"));

		// Restart reloads frame 16 with the good-answer count at 0. Answering the first question
		// again, even with the other answer, moves to frame 31.
		Viewer.Click(Viewer.Button("Restart"));
		Player.Frames(Player.SettleFrames);

		Assert.Equal(16, controller.model.m3dp.getCurrentFrame().id);
		Assert.Equal(0, controller.model.qcm.goodAnswerCount);
		Assert.Same(StateManager.stateRotate, Viewer.States(controller).state);
		Assert.Equal("1 / 2", Progress());
		Answer("Restart the engine");
		Assert.Equal(31, controller.model.qcm.currentContent.id);
	}

	[Fact]
	public void TheRepairPieListsTheActionsByCategoryAndTheRightOnesClearTheFault()
	{
		MyController controller = Viewer.OpenPage(15);

		Viewer.Click(Viewer.Styled("pie-menu-repair-button"));
		Assert.True(controller.model.pieMenu.action.isOpen);
		Assert.NotNull(Viewer.Button("Checks"));
		// Opening the breaker alone does not clear the fault. After the fuse is replaced, the pie
		// closes and the success alert appears, and OK closes that alert.
		Viewer.Click(Viewer.Button("Breaker"));
		Viewer.Click(Viewer.Button("Open the breaker"));
		Assert.False(Viewer.Shows("Well done"));
		Viewer.Click(Viewer.Button("Replace the fuse"));

		Assert.False(controller.model.pieMenu.oneIsOpen);
		Assert.True(Viewer.Shows("Well done: the fault is cleared."));
		Viewer.Click(Viewer.Button("OK"));
		Assert.False(controller.model.alert.isOpen);
	}

	[Fact]
	public void AUselessActionOffersRetryWhichReopensThePieAndObserve()
	{
		MyController controller = Viewer.OpenPage(15);

		// An action that does not clear the fault shows an alert. Its Retry button reopens the
		// action pie, and Observe closes both.
		Repair("Checks", "Test the lamp");
		Assert.True(Viewer.Shows("This action does not clear the fault."));
		Viewer.Click(Viewer.Button("Retry"));
		Assert.True(controller.model.pieMenu.action.isOpen);

		Viewer.Click(Viewer.Button("Checks"));
		Viewer.Click(Viewer.Button("Test the lamp"));
		Viewer.Click(Viewer.Button("Observe"));
		Assert.False(controller.model.alert.isOpen);
		Assert.False(controller.model.pieMenu.oneIsOpen);
	}

	[Fact]
	public void TheRepairButtonLeavesWithTheFrameThatHasActions()
	{
		MyController controller = Viewer.OpenPage(15);

		// Going back from frame 15 to frame 14 empties the scene's action list and removes the
		// repair button.
		Viewer.Click(Viewer.Styled("search-back-button"));
		Player.Frames(Player.SettleFrames);

		Assert.Equal(14, controller.model.m3dp.getCurrentFrame().id);
		Assert.Equal(0, controller.model.scene.action.count);
		Assert.Null(Viewer.Styled("pie-menu-repair-button"));
	}

	[Fact]
	public void AQuestionNamingNoFrameLoadsNothingWithoutError()
	{
		string root = Viewer.NewDataFolder();
		string text = File.ReadAllText(Path.Combine(Player.SourceRoot(), "src", "Assets", "Resources", "Manual", "manual.xml"));
		Directory.CreateDirectory(Path.Combine(root, "Manual"));
		// Points question 30 at frame 99. Frame 16 must still load, with no content, target,
		// answer button or progress label.
		File.WriteAllText(Path.Combine(root, "Manual", "manual.xml"), text.Replace("<question frame_id=\"30\">", "<question frame_id=\"99\">"));
		Viewer.RunsWithoutException(() => {
			MyController controller = Viewer.OpenPage(16, root);

			Assert.Equal(16, controller.model.m3dp.getCurrentFrame().id);
			Assert.Null(controller.model.qcm.currentContent);
			Assert.Null(controller.model.scene.objects.target);
			Assert.Null(Viewer.Styled("pie-menu-qcm-button"));
			Assert.Null(Viewer.Find(c => c.Style == "qcm-progress-label"));
		});
	}

	[Fact]
	public void ANextQuestionNamingNoFrameShowsItsProgressWithoutError()
	{
		// Here only the second question names frame 99. After the first answer no content loads,
		// yet progress still reads 2 / 2.
		string resources = Viewer.EditedManual("<question frame_id=\"31\">", "<question frame_id=\"99\">");
		Viewer.RunsWithoutException(() => {
			MyController controller = Viewer.OpenPage(16, resources);
			Answer("Open the breaker");

			Assert.Null(controller.model.qcm.currentContent);
			Assert.Equal("2 / 2", Progress());
		});
	}

	[Fact]
	public void AQuizKnowsTheFrameItWasLoadedFrom()
	{
		MyModel model = Viewer.Start().model;
		M3DP.Frame quiz = model.m3dp.m3dp.getFrame(16);
		// A QCM built on the started model remembers the frame given to loadQcm, and loadedFrom
		// compares against it.
		MyModel.QCM qcm = new MyModel.QCM(model);

		qcm.loadQcm(quiz);

		Assert.True(qcm.loadedFrom(quiz));
		Assert.False(qcm.loadedFrom(model.m3dp.m3dp.getFrame(15)));
	}
}
